/*
 * Shows a contact's profile for the phone number held in the static _phoneNumber and lets the user
 * block or unblock that contact. The constructor wires the image tap and the button click, then
 * starts two async loads. One fills the labels, title and image from the profile controller. The
 * other asks the contacts controller whether the number is disabled and sets the button text on
 * the main thread. The isDisabledUser flag, set by that check and flipped by each click, decides
 * whether a click disables or enables the contact.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Controllers;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentPage
    {
        /// <summary>
        /// Static, so it must be set before the page is constructed, and every instance reads the
        /// same number.
        /// </summary>
        public static string _phoneNumber;
        private bool isDisabledUser;

        public ProfileView()
        {
            InitializeComponent();

            bindEvents();

            loadProfile();

            checkDisability();
        }

        public void bindEvents()
        {
            profileImage.GestureRecognizers.Add(new TapGestureRecognizer(OnProfileImageTapped));
            profileDisableBtn.Clicked += ProfileDisableBtn_Clicked;
        }

        public void OnProfileImageTapped(View view, object sender)
        {
            AttachmentViewerView._imageFile = $"{HappyMessengerLibrary.Base.Constants.STORAGEURL}Profile%2F{_phoneNumber}.jpg?alt=media";
            AttachmentViewerView.isProfile = true;
            Navigation.PushAsync(new AttachmentViewerView());
        }

        private void ProfileDisableBtn_Clicked(object sender, EventArgs e)
        {
            toggleDisable();
        }

        public async void loadProfile()
        {
            ProfileModel profile = await new ProfileController().GetProfile(_phoneNumber, false);

            profilePhone.Text = profile.PhoneNumber;
            profileStatus.Text = profile.Status;
            profileDisplayName.Text = profile.DisplayName;
            // A new Guid in the query string gives the image source a different URL on every load.
            profileImage.Source = ($"{HappyMessengerLibrary.Base.Constants.STORAGEURL}Profile%2F{_phoneNumber}.jpg?alt=media&ignoreCache={Guid.NewGuid().ToString()}");
            Title = profile.DisplayName;
        }

        async void checkDisability()
        {
            if (await new ContactsController().IsDisabled(_phoneNumber))
            {
                isDisabledUser = true;
                Device.BeginInvokeOnMainThread(disabledUser);
            }
            else
            {
                isDisabledUser = false;
                Device.BeginInvokeOnMainThread(enabledUser);
            }
        }

        private void toggleDisable()
        {
            // Until checkDisability completes, the flag keeps its default false, so an early click
            // disables the contact.
            if (!isDisabledUser)
            {
                new ContactsController().DisableUser(new DisabledModel(){ PhoneNumber = _phoneNumber, IsDisabled = true});
                profileDisableBtn.Text = "Engellemeyi Kaldır";
                isDisabledUser = true;
            }
            else
            {
                new ContactsController().EnableUser(_phoneNumber);
                profileDisableBtn.Text = "Engelle";
                isDisabledUser = false;
            }
        }

        private void disabledUser()
        {
            profileDisableBtn.Text = "Engellemeyi Kaldır";
        }

        private void enabledUser()
        {
            profileDisableBtn.Text = "Engelle";
        }
    }
}
