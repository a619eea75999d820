/*
 * Shows one group's profile page: the group is chosen by the static _groupID, loaded through
 * GroupController, and its name, storage-hosted profile image and member list are filled in.
 * Adding members, deleting the group and removing members are allowed only when the stored owner
 * matches Constants.USERPHONENUMBER. A non-owner who taps their own entry is offered to leave the
 * group instead. The page passes itself to the controller and the image utility, and their refresh
 * and ImageUploadedRefresh callbacks reload the data or swap the picture.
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
	public partial class GroupProfileView : ContentPage, IRefreshable, IImageRefreshor
	{
        /// <summary>
        /// Phone number of the group owner, taken from the last successful load and compared with
        /// Constants.USERPHONENUMBER to gate every owner-only action.
        /// </summary>
        private string owner;

        /// <summary>
        /// Static and shared by all instances, so it must be assigned before the page is
        /// constructed, because the constructor loads the group at once.
        /// </summary>
        public static Guid _groupID;

        public GroupProfileView() 
		{
			InitializeComponent();

           
            bindEvents();
            // loadGroupInfo is async void, so the constructor does not wait for it and the page
            // can appear before the name, image and members are filled.
            loadGroupInfo();

        }

        private void bindEvents()
        {
             profileImage.GestureRecognizers.Add(new TapGestureRecognizer((view,sender) =>  OnProfileImageTapped(view, sender)));
             addMemberBtn.Clicked += AddMemberBtn_Clicked;
            removeGroupBtn.Clicked += RemoveGroupBtn_Clicked;
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;
            addImageBtn.Clicked += AddImageBtn_Clicked;
		}

        public void OnProfileImageTapped(View view,object sender)
        {
            // The viewer reads these static fields, so they must be set before it is constructed
            // and pushed.
            AttachmentViewerView._imageFile = Constants.STORAGEURL + "Profile%2F" + _groupID.ToString()+ ".jpg?alt=media";
            AttachmentViewerView.isProfile = true;
            this.Navigation.PushAsync(new AttachmentViewerView());
        }


        private void AddMemberBtn_Clicked(object sender, EventArgs e)
        {
            addMember();
        }

        private void RemoveGroupBtn_Clicked(object sender, EventArgs e)
        {
            removeGroup();
        }

        private void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Each item's Summary carries the member's phone number, which removeMember uses as
            // its key.
            ListModel contact = (ListModel)e.Item;
            removeMember(contact.Summary);
        }

        private async void AddImageBtn_Clicked(object sender, EventArgs e)
        {
            // A null result skips the confirmation and the upload.
            MultimediaModel image = await DependencyService.Get<IMultimediaUtil>().uploadImage(_groupID.ToString(), true, false);
            if(image!=null)
            {
                var result = await DisplayAlert("", "Seçtiğiniz resim grup resmi olacaktır. Devam edilsin mi?", "Evet", "Hayır");
                if(result)
                {
                    // The page is passed as the IImageRefreshor the utility can call back once the
                    // resized image is stored.
                    await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(image.FileBytes, _groupID.ToString(), true, false, this);
                }
            }
        }


        private async void loadGroupInfo()
        {
            var groupController = new GroupController();
            GroupsModel group = groupController.GetGroup(_groupID);


            if (group == null)
            {
                await DisplayAlert("Hata", "Grup bilgileri alınamadı! Grup silinmiş olabilir", "Tamam");
                // If the group is missing, the page removes itself from the navigation stack after
                // the alert.
                this.Navigation.RemovePage(this);
                return;
            }

            owner = group.Owner;

           
           
            profileDisplayName.Text = group.GroupName;
             // The random Guid query value makes every URL unique, so the image is fetched again
             // rather than reused from cache.
             profileImage.Source = Constants.STORAGEURL + "Profile%2F" + _groupID.ToString() + ".jpg?alt=media&random=" +Guid.NewGuid();

            // The page goes in as the IRefreshable the controller works with while loading the
            // members.
            groupController.LoadGroupMembers(_groupID,this);

            
        }



        private async void addMember()
        {
            if (owner != Constants.USERPHONENUMBER)
            {
                await DisplayAlert("Hata", "Sadece grup yöneticisi kişi ekleyebilir!", "Tamam");
                return;
            }
            AddGroupMemberView.groupID = _groupID;
            await Navigation.PushAsync(new AddGroupMemberView(this));
        }


        private async void removeGroup()
        {
            if (owner != Constants.USERPHONENUMBER)
            {
                await DisplayAlert("Hata", "Sadece grup yöneticisi grubu silebilir!", "Tamam");
                return;
            }
            bool answer = await DisplayAlert("", "Grup silinecek devam edilsin mi? (Yazışmalar silinmeyecektir.)", "Evet", "Hayır");
            if(answer)
            {
                new GroupController().RemoveGroup(_groupID, this);
                // The page is removed right after the controller call, without waiting on any
                // result.
                Navigation.RemovePage(this);

            }
        }

        private async void removeMember(string phoneNumber)
        {

            // Tapping your own entry as a non-owner means leaving the group. An owner tapping
            // their own entry passes the next check and is stopped by the owner==phoneNumber
            // check.
            if (phoneNumber==Constants.USERPHONENUMBER && owner!=Constants.USERPHONENUMBER)
            {

                bool answer = await DisplayAlert("", "Gruptan çıkmak istediğinizden emin misiniz?", "Evet", "Hayır");
                if (answer)
                {
                    new GroupController().RemoveMeFromGroup(_groupID);
                    Navigation.RemovePage(this);
                }
                return;
            }

            if (owner != Constants.USERPHONENUMBER)
            {
                await DisplayAlert("Hata", "Sadece grup yöneticisi kişi çıkarabilir!", "Tamam");
                return;
            }

            if(owner==phoneNumber)
            {
                await DisplayAlert("Hata", "Grup yöneticisini gruptan çıkartamazsınız! Grubu silmeyi deneyin.", "Tamam");
                return;
            }

            new GroupController().RemoveMember(_groupID, phoneNumber,this);
        }

        public void refresh()
        {
            // Reloads the name, the image with a fresh cache-busting URL, and the member list.
            loadGroupInfo();
        }

        public void ImageUploadedRefresh()
        {
            profileImage.Source = Constants.STORAGEURL + "Profile%2F" + _groupID.ToString() + ".jpg?alt=media&random="+Guid.NewGuid();
        }
    }
}
