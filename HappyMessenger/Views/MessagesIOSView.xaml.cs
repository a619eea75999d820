/*
 * Drives an iOS chat screen for one conversation, either a single contact or a group, whose data
 * is read from the static _messageData when the page is built. The constructor sets the
 * conversation key, wires button and list events, fills the language pickers, loads the messages
 * and marks them read. Attachments (camera, gallery, location, recorded audio) move through a
 * small set of flags that ImageUploadedRefresh and reset keep in step, so sending knows what is
 * pending. Taps on the message list switch between playing audio, deleting or translating, and a
 * forward/reply menu, depending on the current mode flags. Translation and text-to-speech read
 * their language codes from the source and target pickers.
 */
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesIOSView : MessagePage, IRefreshable, IImageRefreshor
    {
        /// <summary>
        /// Conversation shown by the next page built; it must be assigned before construction,
        /// because the constructor, OnAppearing, readMessage and checkDisability all read it
        /// without a null check.
        /// </summary>
        public static ListModel _messageData;
        private string attachmentFileName;
        private string locationData;
        /// <summary>
        /// Kind of attachment waiting to be sent; reset and closeSelectedPanel clear these together
        /// with the pending file names.
        /// </summary>
        private bool isImage = false;
        private bool isVideo = false;
        private bool isLocation = false;
        private bool isAudio = false;
        /// <summary>
        /// Set to true when the matching slide-out animation or location lookup has finished.
        /// </summary>
        private bool cameraCompleted;
        private bool galleryCompleted;
        private bool locationCompleted;
        private bool deleteEnabled = false;
        private bool translateEnabled = false;
        private bool translateCompleted = false;
        /// <summary>
        /// Audio recording state: audioRecording decides what the next microphone tap does, and
        /// audioFileName holds the bare file name while recording and the full storage URL once
        /// uploaded.
        /// </summary>
        private bool audioRecorded = false;
        private bool audioRecording = false;
        private string audioFileName = null;
        private bool audioUploaded = false;
        /// <summary>
        /// Points to the most recently constructed instance, because the constructor overwrites it
        /// each time.
        /// </summary>
        public static MessagesIOSView _classReference;
        /// <summary>
        /// Set by checkDisability when this contact has disabled the current user; it also changes
        /// what a message tap does.
        /// </summary>
        bool isDisabledUser = false;

        public MessagesIOSView()
        {
            InitializeComponent();


            // The key is the phone number for a one-to-one chat and the group ID as text for a
            // group; OnAppearing and readMessage build the same key.
            MessagesController.currentKey = MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP ? MessagesIOSView._messageData.PhoneNumber : MessagesIOSView._messageData.ID.ToString();
            if (MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP)
            {
                // Only one-to-one chats can be blocked; this is async void, so the constructor
                // carries on while the check runs and the controls are locked later if needed.
                checkDisability();
            }
            _classReference = this;
            Title = MessagesIOSView._messageData.Title;
            bindEvents();
            loadLanguages();
            loadMessages();
            readMessage();
        }

        #region UI Functions and Events
        private void bindEvents()
        {
            sendBtn.Clicked += SendBtn_Clicked;
            msgInput.Focused += MsgInput_Focused;
            BindingContextChanged += MessagesView_BindingContextChanged;
            attachmentBtn.Clicked += AttachmentBtn_Clicked;
            atCloseBtn.Clicked += AtCloseBtn_Clicked;
            cameraBtn.Clicked += CameraBtn_Clicked;
            imageBtn.Clicked += ImageBtn_Clicked;
            closeSelectedPanelBtn.Clicked += CloseSelectedPanelBtn_Clicked;
            userInfo.Clicked += UserInfo_Clicked;
            deleteBtn.Clicked += DeleteBtn_Clicked;
            MessageListView.ItemTapped += MessageListView_ItemTapped;
            translateBtn.Clicked += TranslateBtn_Clicked;
            switchBtn.Clicked += SwitchBtn_Clicked;
            locationBtn.Clicked += LocationBtn_Clicked;
            microphoneBtn.Clicked += MicrophoneBtn_Clicked;
        }

        /// <summary>
        /// Clears the shared conversation keys so that the rest of the app no longer treats this
        /// chat as open once the page is left.
        /// </summary>
        protected override void OnDisappearing()
        {
            App.currentKey = null;
            Constants.CURRENTWINDOW = null;
            MessagesController.currentKey = null;
            base.OnDisappearing();
            msgInput.Unfocus();
        }

        /// <summary>
        /// Restores the same keys the constructor set, since OnDisappearing cleared them when
        /// another page was pushed on top.
        /// </summary>
        protected override void OnAppearing()
        {
            msgInput.Unfocus();
            App.currentKey = MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP ? MessagesIOSView._messageData.PhoneNumber : MessagesIOSView._messageData.ID.ToString();
            Constants.CURRENTWINDOW = App.currentKey;
            MessagesController.currentKey = MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP ? MessagesIOSView._messageData.PhoneNumber : MessagesIOSView._messageData.ID.ToString();
            base.OnAppearing();
        }

        private void SendBtn_Clicked(object sender, EventArgs e)
        {
            sendMessage();
        }

        private void MsgInput_Focused(object sender, FocusEventArgs e)
        {
            scrollBottom();

        }

        private void MessagesView_BindingContextChanged(object sender, EventArgs e)
        {

            scrollBottom(false);
        }

        private void AttachmentBtn_Clicked(object sender, EventArgs e)
        {
            attachmentBtn_Clicked(sender, e);
        }

        private void AtCloseBtn_Clicked(object sender, EventArgs e)
        {
            closeAttachmentPanel();
        }

        private async void CameraBtn_Clicked(object sender, EventArgs e)
        {
            cameraBtn_Clicked(sender, e);
        }

        private async void ImageBtn_Clicked(object sender, EventArgs e)
        {
            imageBtn_Clicked(sender, e);
        }

        private void CloseSelectedPanelBtn_Clicked(object sender, EventArgs e)
        {
            closeSelectedPanel();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The image source text carries a "Uri:" prefix and points at the thumbnail; stripping
            // both leaves the full-size file address for the viewer.
            AttachmentViewerView._imageFile = ((Xamarin.Forms.Image)sender).Source.ToString().Replace("Uri:", "").Replace("_thumb", "");
            // Static viewer settings are assigned before the viewer page is created.
            AttachmentViewerView.isProfile = false;
            Navigation.PushAsync(new AttachmentViewerView());
        }

        private void LocationImage_Tapped(object sender, EventArgs e)
        {
            Xamarin.Forms.Image theImage = (Xamarin.Forms.Image)sender;
            string latitude = null;
            string longitude = null;
            locationData = TagSetter.GetTag(theImage);
            if (locationData != null)
            {
                LocationModel loc = JsonConvert.DeserializeObject<LocationModel>(locationData);
                // Replacing commas makes the coordinates use a dot whatever the current culture's
                // decimal separator is, e.g. 41,015 becomes 41.015, as the map URL expects.
                latitude = loc.Lat.ToString().Replace(",", ".");
                longitude = loc.Lng.ToString().Replace(",", ".");
            }

            // Opens the platform's map app with the location as the driving destination; when the
            // image has no tag, both coordinates are null and the URL holds only the comma.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.OpenUri(new Uri("http://maps.apple.com/?daddr=" + latitude + "," + longitude));
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                Device.OpenUri(new Uri("http://maps.google.com/?daddr=" + latitude + "," + longitude));
            }
        }

        private void VideoImage_Tapped(object sender, EventArgs e)
        {
            string fileToken = TagSetter.GetTag((Xamarin.Forms.Image)sender);
            if (fileToken != null)
            {
                // The tag holds the thumbnail address; removing the "Uri:" prefix and the
                // "_thumb.jpg" suffix leaves the token of the video file itself.
                fileToken = fileToken.Replace("Uri:", "").Replace("_thumb.jpg", "");
                AttachmentVideoViewer.file = fileToken;
                AttachmentVideoViewer.isVideo = true;
                AttachmentVideoViewer.isAudio = false;
                Navigation.PushAsync(new AttachmentVideoViewer());
            }
        }

        private void AudioImage_Tapped(object sender, EventArgs e)
        {
            AttachmentVideoViewer.file = TagSetter.GetTag((Xamarin.Forms.Image)sender);
            AttachmentVideoViewer.isAudio = true;
            AttachmentVideoViewer.isVideo = false;
            Navigation.PushAsync(new AttachmentVideoViewer());
        }

        private void Listen_Tapped(object sender, EventArgs e)
        {
            string textToPlay = TagSetter.GetTag((Xamarin.Forms.Image)sender);
            // Reads the tagged text aloud in the target picker's language; this assumes a language
            // is selected.
            LanguageModel lang = (LanguageModel)target.SelectedItem;
            playText(textToPlay, lang.Code);
        }

        private void UserInfo_Clicked(object sender, EventArgs e)
        {
            if (MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP)
            {
                ProfileView._phoneNumber = MessagesIOSView._messageData.PhoneNumber;
                Navigation.PushAsync(new ProfileView());
            }
            else
            {
                GroupProfileView._groupID = _messageData.ID;
                Navigation.PushAsync(new GroupProfileView());
            }

        }

        private void DeleteBtn_Clicked(object sender, EventArgs e)
        {
            togglePanel();
        }

        private void TranslateBtn_Clicked(object sender, EventArgs e)
        {
            OnSendTranslateButtonClicked(sender, e);
        }

        /// <summary>
        /// Picks a behaviour from the current mode: a pending audio attachment or a blocked chat
        /// only plays a message's audio, delete/translate mode acts on the tapped message, and
        /// otherwise a forward/reply menu is shown.
        /// </summary>
        private async void MessageListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isAudio || isDisabledUser)
            {
                MessagesModel message = (MessagesModel)e.Item;
                if (message.AudioFile != null)
                {
                    playAudio(message.AudioFile);
                }
            }
            else if (deleteEnabled || translateEnabled)
            {
                msgInput.Unfocus();
                var message = (MessagesModel)e.Item;

                if (deleteEnabled)
                {
                    // Removal goes through the controller along with the page's view model, so the
                    // list can be updated from that model.
                    new MessagesController().RemoveMessage(message.ID, message.Key, (MessagesViewModel)BindingContext);
                }

                if (translateEnabled)
                {
                    animateTranslate();
                    translatingPanel.IsVisible = true;
                    // The short delay yields to the UI so the translating panel can appear before
                    // the synchronous translate call runs.
                    await Task.Delay(200);

                    var targetLanguage = (LanguageModel)target.SelectedItem;
                    translateCompleted = false;
                    TranslateModel translated = translate(message.Message);
                    translateCompleted = true;
                    translatingPanel.IsVisible = false;

                    // The alert returns true when its first button is chosen, and that choice
                    // reads the translation aloud.
                    if (await DisplayAlert("", translated.Text, "Dinle", "Kapat"))
                    {
                        playText(translated.Text, targetLanguage.Code);
                    }
                }
            }
            else
            {
                string action = await DisplayActionSheet("Actions", "Cancel", null, new string[] { "forward", "reply" });
                switch (action)
                {
                    case "forward":
                        MessagesModel message = (MessagesModel)e.Item;
                        ForwardView._messageToBeForwarded = message;
                        this.Navigation.PushAsync(new ForwardView());
                        break;
                    case "reply":
                        // reset runs first so any pending attachment is dropped before the input
                        // is filled with the quoted sender and text.
                        reset();
                        AttachmentViewerView.isProfile = false;
                        msgInput.Text = "";
                        msgInput.Text = ((MessagesModel)e.Item).FromName + ": " + (((MessagesModel)e.Item).Message.Contains("please") ? "translate" : ((MessagesModel)e.Item).Message) + Environment.NewLine;
                        msgInput.Focus();
                        scrollBottom(false);
                        break;
                }
            }
        }

        private void SwitchBtn_Clicked(object sender, EventArgs e)
        {
            // Swaps the two picker selections through temporaries so that translation runs in the
            // opposite direction.
            object tempSource = source.SelectedItem;
            object tempTarget = target.SelectedItem;
            source.SelectedItem = tempTarget;
            target.SelectedItem = tempSource;
        }

        private async void LocationBtn_Clicked(object sender, EventArgs e)
        {
            locationBtn_Clicked(sender, e);
        }

        /// <summary>
        /// Acts as a toggle: the first tap starts recording under a new GUID name with an .mp4
        /// extension, and the second tap stops the flow and uploads that file.
        /// </summary>
        private void MicrophoneBtn_Clicked(object sender, EventArgs e)
        {
            if (!audioRecording)
            {
                audioRecorded = false;
                animateMicrophone();
                audioFileName = Guid.NewGuid().ToString() + ".mp4";
                DependencyService.Get<IMultimediaUtil>().recordAudio(audioFileName);
                audioRecording = true;
            }
            else
            {
                animateAudioUploading();
                audioRecorded = true;
                audioRecording = false;
                // The page is passed with the file name so that the upload can report back to this
                // page.
                DependencyService.Get<IMultimediaUtil>().uploadAudio(audioFileName,this);
            }
        }
        #endregion

        #region MessagesView General UI Functions
        public void loadMessages()
        {
            MessagesController controller = new MessagesController();
            controller.LoadMessages(this, MessagesIOSView._messageData, this);
        }

        /// <summary>
        /// Returns the composer to its empty state after a send or before a reply: clears text, the
        /// pending attachment, location and audio, and closes both panels.
        /// </summary>
        private void reset()
        {
            sendBtn.IsEnabled = true;
            msgInput.Text = "";
            isImage = false;
            attachmentFileName = null;
            isLocation = false;
            locationData = null;
            isAudio = false;
            audioFileName = null;
            scrollBottom(false);
            closeAttachmentPanel();
            closeSelectedPanel();
        }

        /// <summary>
        /// Hides the preview of the selected attachment and shows the text input, attachment and
        /// microphone buttons again.
        /// </summary>
        private async void closeSelectedPanel()
        {
            selectedAttachment.Source = null;
            attachmentFileName = null;
            isImage = false;
            isVideo = false;
            isAudio = false;
            selectedPanel.IsVisible = false;
            msgInput.IsVisible = true;
            attachmentBtn.IsVisible = true;
            microphoneBtn.IsVisible = true;
        }

        /// <summary>
        /// May be called from a background thread, so the work is marshalled onto the main thread;
        /// any error from refreshing the chat list is caught and ignored so the scroll still
        /// happens.
        /// </summary>
        public void refresh()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                scrollBottom(false);
                try
                {
                    if (ChatsView._refreshable != null)
                    {
                        ChatsView._refreshable.refresh();
                    }
                }
                catch
                {

                }
            });
        }

        public void unFocusKeyboard()
        {

            msgInput.Unfocus();
        }

        private async void scrollBottom(bool requiredTimeout = true)
        {
            scrollToEnd(requiredTimeout);
        }

        /// <summary>
        /// Shows the attachment panel, then slides it down to 100 and back up to 50 as a short
        /// bounce.
        /// </summary>
        private async void openAttachmentPanel()
        {
            attachmentPanel.IsVisible = true;
            await attachmentPanel.TranslateTo(0, 100, 50);
            await attachmentPanel.TranslateTo(0, 50, 50);
        }

        /// <summary>
        /// Nudges the button, closes the attachment panel, then slides the button off by the page
        /// width before the completion flag is set.
        /// </summary>
        private async void animateCamera()
        {
            await cameraBtn.TranslateTo(50, 0, 100);
            await cameraBtn.TranslateTo(0, 0, 100);
            closeAttachmentPanel();
            await cameraBtn.TranslateTo(-Width, 0, 100);
            cameraCompleted = true;
        }

        private async void animateGallery()
        {
            await imageBtn.TranslateTo(-50, 0, 100);
            await imageBtn.TranslateTo(0, 0, 100);
            closeAttachmentPanel();
            await imageBtn.TranslateTo(Width, 0, 100);
            galleryCompleted = true;
        }

        private async void animateLocation()
        {
            await locationBtn.TranslateTo(-50, 0, 100);
            await locationBtn.TranslateTo(0, 0, 100);
            closeAttachmentPanel();
            await locationBtn.TranslateTo(Width, 0, 100);
            locationCompleted = true;
        }

        /// <summary>
        /// Gives the button a small shake, then swaps its image to show that recording is in
        /// progress.
        /// </summary>
        private async void animateMicrophone()
        {
            await microphoneBtn.TranslateTo(0, 0, 100);
            await microphoneBtn.TranslateTo(20, 0, 100);
            await microphoneBtn.TranslateTo(0, 0, 100);
            microphoneBtn.Image = "Recording.gif";
        }

        private async void animateAudioUploading()
        {
            await microphoneBtn.TranslateTo(0, 0, 100);
            await microphoneBtn.TranslateTo(20, 0, 100);
            await microphoneBtn.TranslateTo(0, 0, 100);
            microphoneBtn.Image = "Loading.gif";
        }

        private void removeCameraAndGalleryAnimations()
        {
            cameraCompleted = true;
            galleryCompleted = true;
        }

        /// <summary>
        /// The button is disabled first so repeated taps do not send twice; sending is refused, and
        /// the button enabled again, when any entry in Constants.BadWords appears anywhere in the
        /// text (null text counts as empty).
        /// </summary>
        private async void sendMessage()
        {
            sendBtn.IsEnabled = false;
            if (Constants.BadWords.Where(a => (msgInput.Text ?? "").Contains(a)).ToList().Count == 0)
            {
                sendTap(sendBtn, EventArgs.Empty);
                reset();
            }
            else
            {
                sendBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// When an image or video name is pending it becomes the selected attachment; otherwise the
        /// call is treated as a finished audio upload.
        /// </summary>
        public void ImageUploadedRefresh()
        {
            if (attachmentFileName != null)
            {
                removeCameraAndGalleryAnimations();
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                msgInput.IsVisible = false;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                // For a name "abc" this builds STORAGEURL +
                // "Attachments%2Fabc_thumb.jpg?alt=media", where %2F is an encoded slash; a video
                // shows a fixed placeholder image in the preview instead.
                selectedAttachment.Source = isVideo ? "fakevideo.png" : Constants.STORAGEURL + "Attachments%2F" + attachmentFileName + "_thumb.jpg?alt=media";
                attachmentFileName = Constants.STORAGEURL + "Attachments%2F" + attachmentFileName + "_thumb.jpg?alt=media";
                locationData = null;
                isImage = isVideo ? false : true;
                isLocation = false;
                isAudio = false;
                audioFileName = null;
            }
            else
            {
                audioUploaded = true;
                microphoneBtn.Image = "microphone.png";
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                msgInput.IsVisible = false;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                selectedAttachment.Source = "fakeaudioblack.png";
                // Replaces the bare recorded file name with its storage download URL, which is
                // what is sent as the audio message.
                audioFileName = Constants.STORAGEURL + "Attachments%2F"  + audioFileName + "?alt=media";
                attachmentFileName = null;
                locationData = null;
                isImage = false;
                isLocation = false;
                isAudio = true;
            }
        }

        /// <summary>
        /// Flips delete mode and slides the panel in place, or off to the right by the page width
        /// when the mode is turned off.
        /// </summary>
        private async void toggleDeletePanel()
        {
            deleteEnabled = !deleteEnabled;
            deletePanel.IsVisible = deleteEnabled;
            await deletePanel.TranslateTo(0, 0, 100);
            await deletePanel.TranslateTo(deleteEnabled ? 0 : Width, 0, 100);
        }

        /// <summary>
        /// Same toggle for translate mode, but the panel slides down by the page height when the
        /// mode is turned off.
        /// </summary>
        private async void toggleTranslatePanel()
        {
            translateEnabled = !translateEnabled;
            translatePanel.IsVisible = translateEnabled;
            await translatePanel.TranslateTo(0, 0, 100);
            await translatePanel.TranslateTo(0, translateEnabled ? 0 : Height, 100);
        }

        /// <summary>
        /// Both pickers share one language list; starting at indexes 0 and 1 means source and
        /// target begin as different languages.
        /// </summary>
        private void loadLanguages()
        {
            LanguageViewModel model = new LanguageViewModel();
            source.ItemsSource = model.Languages;
            target.ItemsSource = model.Languages;
            source.SelectedIndex = 0;
            target.SelectedIndex = 1;
        }

        private async void animateTranslate()
        {
            toggleTranslatePanel();
            if (isSendTranslateSwitch.IsToggled)
            {
                await translatingPanel.TranslateTo(0, 0, 100);
            }
        }
        #endregion

        #region Messages Service
        /// <summary>
        /// Uses the codes of both pickers' selected languages and returns the controller's result
        /// directly, so it assumes both pickers have a selection.
        /// </summary>
        private HappyMessengerLibrary.Models.TranslateModel translate(string text)
        {
            LanguageModel source = (LanguageModel)this.source.SelectedItem;
            LanguageModel target = (LanguageModel)this.target.SelectedItem;
            TranslateController controller = new TranslateController();
            return controller.GetTranslatedModel(text, source.Code, target.Code);
        }

        /// <summary>
        /// Builds a text-to-speech URL on Constants.SERVER, falling back to "tr" when no code is
        /// given; for example "hello world" is encoded as q=hello+world.
        /// </summary>
        private void playText(string message, string audioCode)
        {
            if (audioCode == null)
            {
                audioCode = "tr";
            }
            string encoded = WebUtility.UrlEncode(message);
            string myUrl = Constants.SERVER + "translate_tts?ie=UTF-8&q=" + encoded + "&tl=" + audioCode + "&client=tw-ob";
            DependencyService.Get<IMultimediaUtil>().playAudio(myUrl, false);
        }

        private void playAudio(string url)
        {
            DependencyService.Get<IMultimediaUtil>().playAudio(url,false);
        }

        /// <summary>
        /// Asks for location permission and asks once more if it is not granted; the status check
        /// reads the first entry of the returned dictionary as text.
        /// </summary>
        public async Task<Position> GetCurrentLocation()
        {
            Position position = null;
            var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
            if (status.Values.First().ToString().ToLower() != "granted")
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                if (results.ContainsKey(Permission.Location))
                    status[Permission.Location] = results[Permission.Location];
            }

            if (status.Values.First().ToString().ToLower() == "granted")
            {
                var locator = CrossGeolocator.Current;
                // Requests about 50 metres of accuracy and waits at most ten seconds for a fix.
                locator.DesiredAccuracy = 50;
                try
                {
                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
                }
                catch
                {
                    // When no position can be read, the user is alerted and the location step is
                    // marked finished, so the caller gets null; a denied permission also yields
                    // null but without an alert.
                    await DisplayAlert("Hata", "Konum bilginiz alınamadı lütfen daha sonra tekrar deneyin.", "Tamam");
                    locationCompleted = true;
                    return null;
                }
            }
            return position;
        }

        /// <summary>
        /// Marks this conversation's messages as read, using the same phone-number-or-group-ID key
        /// as the constructor.
        /// </summary>
        private void readMessage()
        {
            MessagesController messageController = new MessagesController();
            string personKey = MessagesIOSView._messageData.IsGroup == Constants.ISNOTGROUP ? MessagesIOSView._messageData.PhoneNumber : MessagesIOSView._messageData.ID.ToString();
            messageController.readMessages(personKey, this);
        }

        private async void checkDisability()
        {
            // When the contact has disabled the current user, every sending, attachment and
            // translation control is turned off or hidden and the input shows a notice in place of
            // a draft.
            if (await new ContactsController().IsDisabledMe(MessagesIOSView._messageData.PhoneNumber))
            {
                isDisabledUser = true;
                microphoneBtn.IsVisible = false;
                cameraBtn.IsEnabled = false;
                imageBtn.IsEnabled = false;
                attachmentBtn.IsEnabled = false;
                microphoneBtn.IsEnabled = false;
                sendBtn.IsEnabled = false;
                switchBtn.IsEnabled = false;
                translateBtn.IsEnabled = false;
                translatePanel.IsVisible = false;
                cameraBtn.IsVisible = false;
                imageBtn.IsVisible = false;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                locationBtn.IsVisible = false;
                msgInput.Text = "This user blocked you";
            }

        }
        #endregion
    }
}
