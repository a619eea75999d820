using HappyMessengerLibrary.Controllers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactsView : ContentPage
	{
        public ContactsView ()
		{
			InitializeComponent ();

            bindEvents();
            loadContacts();
        }

        private void bindEvents()
        {
            search.Clicked += Search_Clicked;
            addGroupBtn.Clicked += AddGroupBtn_Clicked;
            refresh.Clicked += Refresh_Clicked;
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;
        }

        //click event : hit the refresh button
        private void Refresh_Clicked(object sender, EventArgs e)
        {
            loadContacts();
        }

        //click event : hit the search button to show or hide the search bar
        private async void Search_Clicked(object sender, EventArgs e)
        {
            if (searchBarPanel.IsVisible)
            {
                await searchBarPanel.ScaleTo(0, 100);
                await searchBarPanel.FadeTo(0, 100);
                searchBarPanel.IsVisible = false;
                searchBar.Text = string.Empty;
            }
            else
            {
                searchBarPanel.IsVisible = true;
                await searchBarPanel.ScaleTo(1, 100);
                await searchBarPanel.FadeTo(1, 100);
            }
        }

        //click event : hit the AddGroupBtn button to add new group
        private void AddGroupBtn_Clicked(object sender, EventArgs e)
        {
            // Each push creates a new AddGroupView, which gives each new group its own ID.
            Navigation.PushAsync(new AddGroupView());
        }

        //click event : hit the user on the contacts list to start to a new messages
        private void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Data reaches the message page through its static field, which must be set before the
            // page is constructed.
            if(Device.RuntimePlatform == Device.Android)
            {
                MessagesView._messageData = (HappyMessengerLibrary.Models.ListModel)e.Item;

                Navigation.PushAsync(new MessagesView());
            }
            else
            {
                MessagesIOSView._messageData = (HappyMessengerLibrary.Models.ListModel)e.Item;

                Navigation.PushAsync(new MessagesIOSView());
            }
        }

        //load the user`s contacts
        private void loadContacts()
        {
            // Runs on a background thread and passes true, whereas AddGroupView passes false for
            // the same argument.
            Task.Run(() => new ContactsController().GetContacts(this, true));
        }
	}
}
