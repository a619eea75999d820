/*
 * Builds a Xamarin.Forms page for creating a group. Contacts are loaded through
 * ContactsController, and tapping a row toggles its selection by phone number. Tapping the image
 * uploads a group picture. Saving validates the name and the member count, then sends a
 * GroupsModel and its member list to GroupController. One groupID, created in the constructor, is
 * shared by the image upload, the group model and every member. The animating flag blocks repeated
 * saves and keeps the loading fade running.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGroupView : ContentPage, IImageRefreshor
    {
        /// <summary>
        /// Generated once per page instance. The image file name, the group ID and each member's
        /// GroupID all come from it.
        /// </summary>
        public Guid groupID;
        /// <summary>
        /// While true, a new save is ignored and animate keeps looping. Setting it to false ends
        /// the loop after the current fade.
        /// </summary>
        private bool animating = false;
        private ObservableCollection<ListModel> selectedItems = new ObservableCollection<ListModel>();
        public AddGroupView()
        {
            InitializeComponent();
            bindEvents();
            loadContacts();
            groupID = Guid.NewGuid();
        }
        private void bindEvents()
        {
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;
            saveBtn.Clicked += SaveBtn_Clicked;
            addGroupImageBtn.GestureRecognizers.Add(new TapGestureRecognizer(OnImageTapped));
        }
        private void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast needs BindingContext to be a ContactsViewModel by the time a row is tapped.
            var items = ((ContactsViewModel)BindingContext).List;
            var member = (ListModel)e.Item;
            //If there is no selected item with same phone number then the selection should be fine
            if (selectedItems.Where(x => x.PhoneNumber == member.PhoneNumber).Count() == 0)
            {
                selectedItems.Add(member);
                // Flags the first bound row with the same phone number so the list shows it as
                // selected.
                items.Where(x => x.PhoneNumber == member.PhoneNumber).FirstOrDefault().Selected = true;
            }
            else
            {
                selectedItems.Remove(member);
                items.Where(x => x.PhoneNumber == member.PhoneNumber).FirstOrDefault().Selected = false;
            }
        }
        private void SaveBtn_Clicked(object sender, EventArgs e)
        {
            saveGroup();
        }
        private async void OnImageTapped(View view, object sender)
        {
            // A null result leaves the group image unchanged.
            var image = await DependencyService.Get<IMultimediaUtil>().uploadImage(groupID.ToString(), true, false);
            if (image != null)
            {
                // Passes this page as the IImageRefreshor, so the upload can report back through
                // ImageUploadedRefresh.
                await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(image.FileBytes, groupID.ToString(), true, false, this);
            }
        }
        void loadContacts()
        {
            // adding values in list view
            ContactsController contactsCon = new ContactsController();
            contactsCon.GetContacts(this, false);
        }
        private async void saveGroup()
        {
            // A second Save click during a save in progress does nothing.
            if (!this.animating)
            {
                this.animating = true;
                loadingPanel.IsVisible = true;
                // Not awaited, so the fade runs alongside the checks and the save call below.
                this.animate();

                int errorCount = 0;
                String groupName = addGroupInput.Text;

                if (String.IsNullOrEmpty(groupName))
                {
                    addGroupInput.BackgroundColor = Color.Red;
                    errorCount++;
                }
                else
                {
                    addGroupInput.BackgroundColor = Color.Default;
                }

                // The owner is added separately. Two selected contacts give a three-member group,
                // and one selected contact fails here.
                if (selectedItems.Count < 2)
                {
                    errorCount++;
                    personsLabel.BackgroundColor = Color.Red;
                }
                else
                {
                    personsLabel.BackgroundColor = Color.Default;
                }
                // Both checks run before this point, so both invalid fields are shown in red
                // together. Clearing the flag first lets the user try again.
                if (errorCount > 0)
                {
                    this.animating = false;
                    loadingPanel.IsVisible = false;
                    await this.DisplayAlert("Hata", "Görev şartları yerine getirilmedi.", "Tamam");
                }
                else
                {
                    GroupsModel model = new GroupsModel();
                    model.ID = this.groupID;
                    model.GroupName = groupName;
                    model.Owner = Constants.USERPHONENUMBER;
                    var members = new List<GroupMembersModel>();
                    //add logged in user to the members of group
                    members.Add(new GroupMembersModel { ID = Guid.NewGuid(), DisplayName = Constants.USERDISPLAYNAME, PhoneNumber = Constants.USERPHONENUMBER, GroupID = this.groupID });
                    // Every selected contact becomes a member with a new ID.
                    members.AddRange(selectedItems.Select(ToMember).ToList());
                    bool success = await new GroupController().SaveGroup(model, members);
                    if (success)
                    {
                        this.animating = false;
                        loadingPanel.IsVisible = false;
                        await this.DisplayAlert("Grup Ekle", "Grup başarıyla eklendi", "Tamam");
                        // The page closes only after a successful save.
                        this.Navigation.RemovePage(this);
                    }
                    else
                    {
                        this.animating = false;
                        loadingPanel.IsVisible = false;
                        await this.DisplayAlert("Hata", "Hata oluştu. Daha sonra tekrar deneyin.", "Tamam");
                    }
                }
            }
        }
        private GroupMembersModel ToMember(ListModel contact)
        {
            GroupMembersModel member = new GroupMembersModel();
            member.ID = Guid.NewGuid();
            member.DisplayName = contact.Title;
            member.PhoneNumber = contact.PhoneNumber;
            // Ties the member to the group saved with the same groupID.
            member.GroupID = groupID;
            return member;
        }
        private async void animate()
        {
            while (animating)
            {
                try
                {
                    // Fades out over 500 ms, then snaps back to visible at once, so the panel
                    // blinks. Any exception ends the loop.
                    await loadingPanel.FadeTo(0, 500);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch { break; }
            }
        }

        public void ImageUploadedRefresh()
        {
            // The random ignoreCache value changes the URL on every call, so the image loads again
            // instead of showing a cached copy.
            addGroupImageBtn.Source = Constants.STORAGEURL + "Profile%2F" + groupID.ToString() + "_thumb.jpg?alt=media&ignoreCache=" + Guid.NewGuid().ToString();
        }
    }
}
