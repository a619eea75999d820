/*
 * Sends a verification code to the phone number in the static fields when the page is built, then
 * checks what the user types and logs in on success. Callers must set _PHONENUMBER and
 * _DISPLAYNAME before constructing the page, because the constructor reads the number right away.
 */
using HappyMessengerLibrary.Controllers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSVerificationView : ContentPage
    {
        /// <summary>
        /// Static, so every instance shares one value and it must be assigned before construction.
        /// </summary>
        public static string _PHONENUMBER;
        public static string _DISPLAYNAME;

        public SMSVerificationView()
        {
            InitializeComponent();
            generateVerificationCode();
            bindEvents();
        }

        private void bindEvents()
        {
            validateBtn.Clicked += ValidateBtn_Clicked;
        }

        private void ValidateBtn_Clicked(object sender, EventArgs e)
        {
            validate();
        }

        private void generateVerificationCode()
        {
            ProfileController _profileController = new ProfileController();
            _profileController.GenerateVerificationCode(_PHONENUMBER);
        }

        private async void validate()
        {
            if (string.IsNullOrEmpty(codeinput.Text))
            {
                await DisplayAlert("Hata", "Lütfen doğrulama kodunu girin!", "Tamam");
                return;
            }

            ProfileController _profileController = new ProfileController();
            // A ReturnCode of zero counts as a valid code; any other value shows the error alert.
            if (_profileController.ValidateSMS(_PHONENUMBER, codeinput.Text).ReturnCode == 0)
            {
                // Success swaps in a new root page; if DoLogin returns false, the page stays with
                // no message.
                if(await _profileController.DoLogin(_PHONENUMBER, _DISPLAYNAME))
                    Application.Current.MainPage = new NavigationPage(new MainView());
            }
            else
            {
                await DisplayAlert("Hata", "Doğrulama kodu hatalı!", "Tamam");
            }

        }
    }
}
