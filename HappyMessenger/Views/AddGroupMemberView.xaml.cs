/*
 * A Xamarin.Forms page that lets the user pick contacts who are not yet members of a group and
 * adds them to it. The constructor has GroupController load the non-members for the static
 * groupID, passing the page itself. A tap toggles a contact in a local selection and flips the
 * Selected flag on the matching list entry. Saving sends the selection as new member records, with
 * the refreshable, and then closes the page.
 */
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGroupMemberView : ContentPage
    {
        /// <summary>
        /// Static and read by the constructor, so it must be set before the page is created.
        /// </summary>
        public static Guid groupID;
        IRefreshable _refreshable;

        ObservableCollection<ListModel> selectedItems = new ObservableCollection<ListModel>();

        public AddGroupMemberView(IRefreshable refreshable)
        {
            _refreshable = refreshable;

            InitializeComponent();

            loadMembers();

            bindEvents();
        }

        private void bindEvents()
        {
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;

            saveBtn.Clicked += SaveBtn_Clicked;
        }

        private void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ObservableCollection<ListModel> list = (BindingContext as CommonViewModel).List;
            ListModel item = e.Item as ListModel;

            // Contacts are matched by phone number, so a second tap on the same number deselects
            // it.
            if (selectedItems.Where(x => x.PhoneNumber == item.PhoneNumber).Count() == 0)
            {
                selectedItems.Add(item);
                list.Where(x => x.PhoneNumber == item.PhoneNumber).FirstOrDefault().Selected = true;
            }
            else
            {
                selectedItems.Remove(item);
                list.Where(x => x.PhoneNumber == item.PhoneNumber).FirstOrDefault().Selected = false;
            }

        }

        private void SaveBtn_Clicked(object sender, EventArgs e)
        {
            save();
        }

        private void loadMembers()
        {
            GroupController gc = new GroupController();
            gc.GetNotGroupMembers(groupID, this);
        }

        private void save()
        {
    
            GroupController gc = new GroupController();

            // Each selected contact becomes a member with a fresh ID and its Title as display
            // name.
            gc.AddGroupMember(groupID, selectedItems.Select(x => new GroupMembersModel
            {
                ID = Guid.NewGuid(),
                PhoneNumber = x.PhoneNumber,
                DisplayName = x.Title,
                GroupID = groupID

            }).ToList(), _refreshable);

            // Removes this page from the navigation stack once the members have been handed off.
            Navigation.RemovePage(this);
        }
    }
}
