/*
 * Lets the user pick contacts or groups from a list and sends one copy of a forwarded message to
 * each pick. Callers put the message in the static _messageToBeForwarded before creating the page,
 * because the instance field forwarded copies it during construction. Taps toggle entries in
 * selectedItems and the list's Selected flags. The send button builds a MessagesModel per selected
 * entry, shows a looping fade on loadingPanel while sending, and then refreshes ChatsView if one
 * is registered. Finally it removes this page from navigation.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System.Collections.ObjectModel;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForwardView : ContentPage
	{
        #region Ctor
        public ForwardView()
        {
            InitializeComponent();
            // Field initializers run before this body, so forwarded already holds the caller's
            // message. Clearing the static only affects the next page created.
            _messageToBeForwarded = null;

            loadContacts();
            bindEvents();
        }
        #endregion

        #region Methods
        private void bindEvents()
        {
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;
            sendBtn.Clicked += SendBtn_Clicked;
        }
        void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes the page's BindingContext is a ContactsViewModel once loadContacts
            // has run.
            var list = (BindingContext as ContactsViewModel).List;

            var listItem = (ListModel)e.Item;

            

            // Matching is by PhoneNumber for single contacts and by ID for groups, so a tap adds
            // the entry when no match exists and removes it otherwise.
            if(selectedItems.Where(x => (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISNOTGROUP && x.PhoneNumber == listItem.PhoneNumber) ||
                                    (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISGROUP && x.ID == listItem.ID)).Count() == 0)
            {
                selectedItems.Add(listItem);

                // The Selected flag is set on the matching row of the bound list, not on the
                // tapped object, so the row's check state follows selectedItems.
                list.Where(x => (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISNOTGROUP && x.PhoneNumber == listItem.PhoneNumber) || 
                              (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISGROUP && x.ID == listItem.ID)).FirstOrDefault().Selected = true;
            }
            else
            {
                selectedItems.Remove(listItem);
                list.Where(x => (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISNOTGROUP && x.PhoneNumber == listItem.PhoneNumber) ||
                              (x.IsGroup == HappyMessengerLibrary.Base.Constants.ISGROUP && x.ID == listItem.ID)).FirstOrDefault().Selected = false;
            }
        }

        private void SendBtn_Clicked(object sender, EventArgs e)
        {
            sendMessages();
        }

        private void loadContacts()
        {
            // The true argument is passed as-is to ContactsController.GetContacts together with
            // this page.
            new ContactsController().GetContacts(this, true);
        }

        ObservableCollection<ListModel> selectedItems = new ObservableCollection<ListModel>();

        public static bool isImage = false;
        public static bool isVideo = false;
        public static bool isAudio = false;
        public static string attachmentFile;
        public static MessagesModel _messageToBeForwarded;
        /// <summary>
        /// Captured at construction from the static, before the constructor body clears it.
        /// </summary>
        MessagesModel forwarded = _messageToBeForwarded;

        async void sendMessages()
        {
            // animateStarted doubles as a busy flag, so clicks made during a send are ignored.
            if (animateStarted)
            {
                return;
            }

            string msg = "";
            if (forwarded != null)
            {
                msg = forwarded.Message;
                isImage = forwarded.IsImage;
                isVideo = forwarded.IsVideo;
                isAudio = forwarded.IsAudio;
                // If the message is an image, the image file is used, then the video file, and
                // otherwise AudioFile. The static flags decide later which model property receives
                // it.
                attachmentFile = forwarded.IsImage ? forwarded.ImageFile : forwarded.IsVideo ? forwarded.VideoFile : forwarded.AudioFile;
            }
            


            int errorCount = 0;
            // At least one recipient is required. The label turns red to point at the missing
            // choice and goes back to normal once one is chosen.
            if (selectedItems.Count < 1)
            {
                errorCount++;
                chooseLabel.BackgroundColor = Color.Red;
            }
            else
            {
                chooseLabel.BackgroundColor = Color.Default;
            }
            if (errorCount > 0)
            {
                animateStarted = false;
                await DisplayAlert("Hata", "Formda hatalar var.", "Tamam");
                return;
            }
            loadingPanel.IsVisible = true;
            // This must be set before animate() is called, because that loop runs only while the
            // flag is true.
            animateStarted = true;
            animate();

            foreach (var listModel in selectedItems)
            {
                // One message is built per recipient, with a new Guid, the current user as sender,
                // and the recipient's ID and phone number. When forwarded is null, the static
                // attachment flags keep their last values.
                MessagesModel message = new MessagesModel()
                {
                    AudioFile = isAudio ? attachmentFile : null,
                    Date = DateTime.Now,
                    From = Constants.USERPHONENUMBER,
                    GroupID = listModel.ID,
                    ID = Guid.NewGuid(),
                    ImageFile = isImage ? attachmentFile : null,
                    IsAudio = isAudio,
                    IsGroup = listModel.IsGroup,
                    IsImage = isImage,
                    IsLocation = false,
                    IsMe = true,
                    IsVideo = isVideo,
                    LocationData = null,
                    Message = msg,
                    Readed = true,
                    To = listModel.PhoneNumber,
                    VideoFile = isVideo ? attachmentFile : null
                };

                new MessagesController().SendMessage(message, null, null);
            }
            
            animateStarted = false;
            loadingPanel.IsVisible = false;
            await DisplayAlert("", "Mesajlar Gönderildi", "Tamam");

            try
            {
                // The refresh is posted to the UI thread, and any exception it throws is
                // swallowed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (ChatsView._refreshable != null)
                    {
                        ChatsView._refreshable.refresh();
                    }
                });
            }
            catch
            {

            }
            // The page removes itself from the navigation stack instead of popping, after the
            // confirmation alert is closed.
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.RemovePage(this);
            });
            
        }
        
        bool animateStarted = false;
        async void animate()
        {
            try
            {
                // Each pass fades the panel in over 250 ms and then hides it instantly. The loop
                // ends once sendMessages clears animateStarted.
                while (animateStarted)
                {
                    await loadingPanel.FadeTo(1, 250);
                    await loadingPanel.FadeTo(0, 0);
                }
            }
            catch
            {

            }

        }
        #endregion
    }
}
