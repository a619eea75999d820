/*
 * Loads the current user's profile into editable fields, saves edits back through
 * ProfileController, and lets the user pick a new profile image. The constructor loads the profile
 * and wires the save button. The image tap handler uploads the picked image and passes the page
 * itself as the refresh target. The saving flag is shared by saveProfile and animate: it blocks a
 * second save and keeps the loading fade running. After a successful save, the constructor's
 * reference is refreshed and the page leaves the navigation stack.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfile : ContentPage, IImageRefreshor
    {
        /// <summary>
        /// Supplied by the caller and refreshed only after a successful save.
        /// </summary>
        IRefreshable _refreshReference;
        /// <summary>
        /// Cleared on both save outcomes, which also ends the animate loop.
        /// </summary>
        bool saving;

        public EditProfile(IRefreshable reference)
        {
            _refreshReference = reference;
            InitializeComponent();
            loadProfile();
            bindEvents();
        }

        private void bindEvents()
        {
            saveBtn.Clicked += SaveBtn_Clicked;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            MultimediaModel image=await DependencyService.Get<IMultimediaUtil>().uploadImage(Constants.USERPHONENUMBER, true, false);
            // Only a non-null picked image is resized and uploaded.
            if (image != null)
            {
                await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(image.FileBytes, Constants.USERPHONENUMBER, true, false, this);
            }           
        }

        private void SaveBtn_Clicked(object sender, EventArgs e)
        {
            saveProfile();
        }

        private async void loadProfile()
        {
            ProfileModel model=await new ProfileController().GetProfile(Constants.USERPHONENUMBER);
            profileDisplayName.Text = model.DisplayName;
            profileStatus.Text = model.Status;
            // The new Guid in the query makes each URL distinct, so a cached thumbnail is not
            // reused.
            profileImage.Source = Constants.STORAGEURL + "Profile%2F" + model.PhoneNumber + "_thumb.jpg?alt=media&ignoreCache=" + Guid.NewGuid().ToString();
        }

        private async void saveProfile()
        {
            if (!saving)
            {
                saving = true;
                loadingPanel.IsVisible = true;
                // Not awaited, so the fade runs while the save is in progress.
                animate();
                ProfileModel model = new ProfileModel();
                model.DisplayName = profileDisplayName.Text;
                model.Status = profileStatus.Text;
                model.PhoneNumber = Constants.USERPHONENUMBER;
                if (await new ProfileController().SaveProfile(model))
                {
                    // Runs before the alert, so the caller updates while the message shows.
                    _refreshReference.refresh();
                    await DisplayAlert("", "Profil başarıyla güncellendi.", "Tamam");
                    saving = false;
                    loadingPanel.IsVisible = false;
                    // Reached only after the alert is dismissed.
                    Navigation.RemovePage(this);
                }
                else
                {
                    await DisplayAlert("Hata", "Hata oluştu! Daha sonra tekrar deneyin.", "Tamam");
                    saving = false;
                    loadingPanel.IsVisible = false;
                }
            }
        }


        public void ImageUploadedRefresh()
        {
          // Loads the full-size image rather than the _thumb file used when the page opens.
          profileImage.Source= Constants.STORAGEURL + "Profile%2F" + Constants.USERPHONENUMBER + ".jpg?alt=media&ignoreCache=" + Guid.NewGuid().ToString();
        }

        private async void animate()
        {
            while (saving)
            {
                try
                {
                    // Fades out over 500 ms, then snaps back to opaque, giving one pulse per loop;
                    // any exception stops the loop.
                    await loadingPanel.FadeTo(0, 500);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch
                {
                    break;
                }
            }
        }

    }
}
