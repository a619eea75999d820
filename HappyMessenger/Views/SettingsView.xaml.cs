/*
 * Shows the signed-in user's profile and a settings menu. loadProfile fetches the profile for
 * Constants.USERPHONENUMBER, fills the header controls and binds a fresh item list. Tapping an
 * item routes on the key in its PhoneNumber field to push a page. refresh repeats the load, and
 * EditProfile receives this page as its IRefreshable.
 */
using HappyMessengerLibrary.ViewModels;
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
    public partial class SettingsView : ContentPage,IRefreshable
    {
		public SettingsView()
		{
			InitializeComponent();
			loadProfile();
			// Runs only from the constructor; refresh reloads data without resubscribing, so the
			// tap handler is attached once.
			bindEvents();
		}

		private void bindEvents()
		{
			SettingsListView.ItemTapped += SettingsListView_ItemTapped;
		}

		private void SettingsListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = (ListModel)e.Item;
			// PhoneNumber holds a menu action key here, not a number; keys without a case do
			// nothing.
			switch (item.PhoneNumber)
			{
				case "editProfile":
					Navigation.PushAsync(new EditProfile(this));

					break;
				case "notification":

					break;
				case "feedback":
					Navigation.PushAsync(new FeedbackView());

					break;
				case "findPhone":
					Navigation.PushAsync(new FindPhoneView());

					break;
				case "about":
					Navigation.PushAsync(new AboutView());

					break;
				default:
					break;
			}
			
		}

		private async void loadProfile()
		{
			var profile = await new ProfileController().GetProfile(Constants.USERPHONENUMBER, true);
			profileDisplayName.Text = profile.DisplayName;
			profileStatus.Text = profile.Status;
			profilePhone.Text = profile.PhoneNumber;
			// The new Guid makes the URL differ on every load, so each refresh requests the
			// thumbnail under a fresh URI.
			profileImage.Source = Constants.STORAGEURL + "Profile%2F" + profile.PhoneNumber + "_thumb.jpg?alt=media&ignoreCache=" + Guid.NewGuid().ToString();

			var items = new System.Collections.ObjectModel.ObservableCollection<ListModel>();
			items.Add(new ListModel { Image = "editprofile.png", Title = "Profili Düzenle",PhoneNumber="editProfile" });
			items.Add(new ListModel { Image = "feedback.png", Title = "Geri Bildirim", PhoneNumber = "feedback" });
			items.Add(new ListModel { Image = "search.png", Title = "Numara Sorgula", PhoneNumber = "findPhone" });
			items.Add(new ListModel { Image = "about.png", Title = "Hakkında", PhoneNumber = "about" });
			this.BindingContext = new CommonViewModel {List = items };



		}

		public void refresh()
		{
			loadProfile();
		}
	}
}
