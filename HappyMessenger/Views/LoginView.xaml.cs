/*
 * Checks the phone and display-name entries when the login button is tapped, showing an alert and
 * turning each invalid field red. When both pass, it stores the formatted phone number and the
 * name in static fields of SMSVerificationView, then makes a new SMSVerificationView the
 * application's main page.
 */
using HappyMessengerLibrary.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        public LoginView()
        {
            InitializeComponent();

            bindEvents();
        }

        private void bindEvents()
        {
            loginBtn.Clicked += LoginBtn_Clicked;
        }

        private void LoginBtn_Clicked(object sender, EventArgs e)
        {
            doLogin();
        }

        /// <summary>
        /// This is async void so the alerts can be awaited from the click handler. A second alert
        /// appears only after the first is dismissed.
        /// </summary>
        private async void doLogin()
        {
            int emptyControls = 0;
            // A phone value fails if it is null, empty, or shorter than 10 characters. For
            // example, "555123" (6 characters) fails, and any 10-character string passes.
            if (string.IsNullOrEmpty(phoneTxt.Text) || (!string.IsNullOrEmpty(phoneTxt.Text) && phoneTxt.Text.Length < 10))
            {
                await DisplayAlert("Hata", "Lütfen geçerli bir telefon numarası girin", "Tamam");
                phoneTxt.BackgroundColor = Color.Red;
                emptyControls++;
            }
            else
            {
                // This resets a field that was flagged on an earlier tap and has since been
                // corrected.
                phoneTxt.BackgroundColor = Color.Default;
            }

            if (string.IsNullOrEmpty(displayNameTxt.Text))
            {
                await DisplayAlert("Hata", "Lütfen adınızı girin", "Tamam");
                displayNameTxt.BackgroundColor = Color.Red;
                emptyControls++;
            }
            else
            {
                displayNameTxt.BackgroundColor = Color.Default;
            }

            if (emptyControls <= 0)
            {
                // Both static values are assigned before the verification page is constructed.
                SMSVerificationView._PHONENUMBER = Util.GetCorrectPhoneFormat(phoneTxt.Text);
                SMSVerificationView._DISPLAYNAME = displayNameTxt.Text;
                Application.Current.MainPage = new SMSVerificationView();
            }
        }
    }
}
