/*
 * Runs the chat screen for one conversation, direct or group, described by the static _messageData
 * that must be set before the page is built. The conversation key is the phone number for direct
 * chats or the ID string for groups; it is stored in MessagesController.currentKey, and while the
 * page is visible also in App.currentKey and Constants.CURRENTWINDOW. Camera, gallery, location
 * and audio attachments are staged in attachmentFileName, locationData, audioFileName and the is*
 * flags, and shown in selectedPanel in place of the text input. sendMessage checks that something
 * is staged or typed and hands off to the base page's OnSendTapEvent, while reset and
 * closeSelectedPanel clear the staging. refresh and ImageUploadedRefresh are callbacks through
 * which controller and upload code report back, and the two language pickers drive translation and
 * text-to-speech.
 */
using FFImageLoading.Forms;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
        /// <summary>
        /// Read at once by the constructor, so it has to be assigned before `new MessagesView()`;
        /// if it is null the constructor throws NullReferenceException.
        /// </summary>
        public static  ListModel _messageData;
        /// <summary>
        /// Holds the bare uploaded name until ImageUploadedRefresh rewrites it into the full
        /// thumbnail URL; whether it is null there decides between the image/video branch and the
        /// audio branch.
        /// </summary>
        private string attachmentFileName;
        private string locationData;
        private bool isImage;
        private bool isVideo;
        private bool isLocation;
        private bool isAudio;
        private bool cameraCompleted;
        private bool galleryCompleted;
        /// <summary>
        /// Once true, LocationBtn_Clicked does nothing. It is set both after a successful capture
        /// and after a failed fetch in GetCurrentLocation.
        /// </summary>
        private bool locationCompleted;
        private bool deleteEnabled;
        private bool translateEnabled;
        /// <summary>
        /// Loop condition for animateTranslate: the blinking continues until this becomes true.
        /// </summary>
        private bool translateCompleted;
        private bool audioRecorded;
        /// <summary>
        /// Toggles the microphone button between its start-recording and stop-and-upload behaviour.
        /// </summary>
        private bool audioRecording;
        private string audioFileName;
        private bool audioUploaded;
        /// <summary>
        /// Points at the most recently constructed instance, so other code can reach the open chat
        /// page statically.
        /// </summary>
        public static MessagesView _classReference;
        /// <summary>
        /// Filled asynchronously by checkDisability. It stays false for groups and until that
        /// lookup completes.
        /// </summary>
        private bool isDisabledUser;

        public MessagesView()
        {
            InitializeComponent();
            // The key is set here as well as in OnAppearing because loadMessages and readMessage
            // run below, before OnAppearing is called.
            MessagesController.currentKey = _messageData.IsGroup == Constants.ISNOTGROUP ? _messageData.PhoneNumber : _messageData.ID.ToString();

            if(_messageData.IsGroup == Constants.ISNOTGROUP)
            {
                // checkDisability is async void and is not awaited, so the constructor carries on
                // before isDisabledUser is known.
                checkDisability();
            }
           

            // Assigned before loading so the static reference is already valid while the
            // controller callbacks run.
            _classReference = this;
            this.Title = _messageData.Title;
            bindEvents();
            loadLanguages();
            // The page passes itself to the controller, which reports back through refresh.
            loadMessages();
            readMessage();
        }

        /// <summary>
        /// Called once from the constructor; calling it again would subscribe every handler twice,
        /// so each tap would fire twice.
        /// </summary>
        private void bindEvents()
        {
            sendBtn.Clicked += SendBtn_Clicked;
            msgInput.Focused += MsgInput_Focused;
            this.BindingContextChanged += MessagesView_BindingContextChanged;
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
            locationBtn.Clicked += locationBtn_Clicked;
            microphoneBtn.Clicked += MicrophoneBtn_Clicked;
        }


        /// <summary>
        /// Clears every copy of the conversation key so that nothing treats this chat as open while
        /// another page is on top or the page is gone.
        /// </summary>
        protected override void OnDisappearing()
        {
            App.currentKey = null;
            Constants.CURRENTWINDOW = null;
            MessagesController.currentKey = null;
            base.OnDisappearing();

        }


        /// <summary>
        /// Recomputes the key the same way as the constructor, because OnDisappearing cleared it,
        /// for example when the user comes back from ProfileView.
        /// </summary>
        protected override void OnAppearing()
        {
            App.currentKey = _messageData.IsGroup == Constants.ISNOTGROUP ? _messageData.PhoneNumber : _messageData.ID.ToString();
            Constants.CURRENTWINDOW = App.currentKey;
            MessagesController.currentKey = _messageData.IsGroup == Constants.ISNOTGROUP ? _messageData.PhoneNumber : _messageData.ID.ToString();
            base.OnAppearing();
        }

     


        private void SendBtn_Clicked(object sender, EventArgs e)
        {
            sendMessage();
        }

        private void MsgInput_Focused(object sender, FocusEventArgs e)
        {
            scrollBottom(true);
        }

        private void MessagesView_BindingContextChanged(object sender, EventArgs e)
        {
            scrollBottom(true);
        }

        private void AttachmentBtn_Clicked(object sender, EventArgs e)
        {
            openAttachmentPanel();
        }


        private void AtCloseBtn_Clicked(object sender, EventArgs e)
        {
            closeAttachmentPanel();
        }



        /// <summary>
        /// Initialises the media plugin first, because the availability flags checked next depend
        /// on it. The capture itself is done by cameraBtn_Clicked.
        /// </summary>
        private async void CameraBtn_Clicked(object sender, EventArgs e)
        {

                _ = await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }
                cameraBtn_Clicked(sender, e);
        }

        /// <summary>
        /// Same pattern as the camera handler: initialise, check that photo picking is supported,
        /// then delegate to imageBtn_Clicked.
        /// </summary>
        private async void ImageBtn_Clicked(object sender, EventArgs e)
        {
                _ = await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                imageBtn_Clicked(sender, e);
        }

        private void CloseSelectedPanelBtn_Clicked(object sender, EventArgs e)
        {
            closeSelectedPanel();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
           
            AttachmentViewerView._imageFile = ((CachedImage)sender).Source.ToString().Replace("Uri:", "").Replace("_thumb", "");
            AttachmentViewerView.isProfile = false;
            Navigation.PushAsync(new AttachmentViewerView());
        }

        private void LocationImage_Tapped(object sender, EventArgs e)
        {
           var locationView = (Image) sender ;
            string lat = null;
            string lng = null;
             // The image's tag carries the LocationModel JSON that LocationBtn_Clicked serialised
             // when the location was sent.
             locationData = TagSetter.GetTag(locationView);

            if (locationData != null)
            {
                LocationModel _locationModel = JsonConvert.DeserializeObject<LocationModel>(locationData);
                // ToString follows the current culture, which may use a comma as the decimal
                // separator; replacing it turns 41,0082 into 41.0082 so the maps URL parses
                // correctly.
                lat = _locationModel.Lat.ToString().Replace(',', '.');
                lng = _locationModel.Lng.ToString().Replace(',', '.');
            }

            // A missing tag leaves lat and lng null, which become empty strings in the URL.
            // Platforms other than iOS and Android open nothing.
            if (Device.RuntimePlatform == "iOS")
            {
                Device.OpenUri(new Uri("http://maps.apple.com/?daddr=" + (lat ?? "") + "," + (lng ?? "")));
            }
            if (Device.RuntimePlatform == "Android")
            {
                Device.OpenUri(new Uri("http://maps.google.com/?daddr=" + (lat ?? "") + "," + (lng ?? "")));
            }
        }

        private void AudioImage_Tapped(object sender, EventArgs e)
        {
            string audio = TagSetter.GetTag((Image)sender);
            AttachmentVideoViewer.isAudio = true;
            AttachmentVideoViewer.isVideo = false;
            AttachmentVideoViewer.file = audio;
            Navigation.PushAsync(new AttachmentVideoViewer());
        }

        private void VideoImage_Tapped(object sender, EventArgs e)
        {
            var src = TagSetter.GetTag((Image)sender);
            if (src != null)
            {
                AttachmentVideoViewer.isVideo = true;
                AttachmentVideoViewer.isAudio = false;
                AttachmentVideoViewer.file = src.Replace("Uri:", "").Replace("_thumb.jpg", "");
                Navigation.PushAsync(new AttachmentVideoViewer());
            }
           
           
        }

        private void Listen_Tapped(object sender, EventArgs e)
        {
            string text = TagSetter.GetTag((Image)sender);
            // The target picker's language code is used as the speech language for the tapped
            // text.
            LanguageModel _target = (LanguageModel)target.SelectedItem;
            playText(text, _target.Code);
        }

        private void UserInfo_Clicked(object sender, EventArgs e)
        {
            if (_messageData.IsGroup == Constants.ISNOTGROUP)
            {
                ProfileView._phoneNumber = _messageData.PhoneNumber;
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
            this.toggleDeletePanel();
        }

        private void TranslateBtn_Clicked(object sender, EventArgs e)
        {
            this.toggleTranslatePanel();
        }


        /// <summary>
        /// Swaps the two picker selections so the translation direction reverses.
        /// </summary>
        private void SwitchBtn_Clicked(object sender, EventArgs e)
        {
            var sourceItem = source.SelectedItem;
            var targetItem = target.SelectedItem;
            source.SelectedItem = targetItem;
            target.SelectedItem = sourceItem;
        }

        /// <summary>
        /// The spin animation starts before the location request. If the request returns null, the
        /// method returns without staging anything and the attachment panel stays open.
        /// </summary>
        private async void LocationBtn_Clicked(object sender, EventArgs e)
        {
            if (!locationCompleted)
            {
                animateLocation();
                var location = await GetCurrentLocation();
                if (location == null)
                    return;

                LocationModel _locationModel = new LocationModel { Lat = location.Latitude, Lng = location.Longitude };
                // Stored as JSON; sendMessage counts a non-null locationData as sendable content
                // even when the text box is empty.
                locationData = JsonConvert.SerializeObject(_locationModel);
                locationCompleted = true;
                isLocation = true;
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                msgInput.IsVisible = false;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
            }

        }

        /// <summary>
        /// The first tap records to a fresh name such as "&lt;guid&gt;.mp4". The second tap passes
        /// that same name and this page to uploadAudio, so ImageUploadedRefresh's audio branch
        /// later receives the bare name with attachmentFileName still null.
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
                DependencyService.Get<IMultimediaUtil>().uploadAudio(audioFileName, this);
            }
        }


        public void loadMessages()
        {
            new MessagesController().LoadMessages(this, _messageData, this);
        }

        /// <summary>
        /// Also re-enables sendBtn, which sendMessage disables on entry. This runs after the
        /// empty-message alert.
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

            // No delay is passed because the list is expected to be laid out already by this
            // point.
            scrollBottom(false);
            closeAttachmentPanel();
            closeSelectedPanel();
        }

        /// <summary>
        /// Clears all staged attachment state, including isVideo, which reset does not clear
        /// itself, and restores the text input and buttons.
        /// </summary>
        private async void closeSelectedPanel()
        {
            selectedPanel.IsVisible = false;
            msgInput.IsVisible = true;
            attachmentBtn.IsVisible = true;
            microphoneBtn.IsVisible = true;
            selectedAttachment.Source = "";
            selectedAttachment.GestureRecognizers.Clear();
            attachmentFileName = null;
            locationData = null;
            isLocation = false;
            isAudio = false;
            isImage = false;
            isVideo = false;
            audioFileName = null;
        }

        /// <summary>
        /// A 100 ms delay gives the list time to lay out after a focus or binding change. Count is
        /// checked again afterwards because items may change during the wait.
        /// </summary>
        private async void scrollBottom(bool timeOutRequired)
        {
            var items = MessageListView.ItemsSource as System.Collections.IList;
            if (items != null)
            {
                if (items.Count > 0)
                {
                    if (timeOutRequired)
                        await Task.Delay(100);

                    if (items.Count > 0)
                        MessageListView.ScrollTo(items[items.Count - 1], ScrollToPosition.MakeVisible, true);
                }
            }
        }

        /// <summary>
        /// May be invoked from a non-UI thread, so all work is marshalled to the main thread. Any
        /// exception from refreshing the chats list is swallowed, so it cannot break this page.
        /// </summary>
        public void refresh()
        {
            Device.BeginInvokeOnMainThread(
                 () =>
                 {
                     this.scrollBottom(false);

                     try
                     {
                         if (ChatsView._refreshable != null)
                         {
                             ChatsView._refreshable.refresh();

                         }
                     }
                     catch
                     {
                         //Ignore
                     }

                 });
        }

        /// <summary>
        /// Makes the panel visible first so the scale (500 ms) and fade (250 ms) animations can be
        /// seen.
        /// </summary>
        private async void openAttachmentPanel()
        {
            attachmentPanel.IsVisible = true;
            await attachmentPanel.ScaleTo(1d, 500, Easing.Linear);
            await attachmentPanel.FadeTo(1, 250);
        }


        /// <summary>
        /// Runs the reverse animations and hides the panel only after both finish, so it does not
        /// vanish before the animation ends.
        /// </summary>
        private async void closeAttachmentPanel()
        {
            await attachmentPanel.ScaleTo(0d, 500, Easing.Linear);
            await attachmentPanel.FadeTo(0, 250);
            attachmentPanel.IsVisible = false;
        }

        /// <summary>
        /// Each animate* helper rotates its button and then resets Rotation to 0, so the next
        /// RotateTo starts again from zero instead of from the final angle.
        /// </summary>
        private async void animateCamera()
        {
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await cameraBtn.RotateTo(-360, 500, Easing.Linear);
                    cameraBtn.Rotation = 0;
                });
        }

        private async void animateGallery()
        {
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await imageBtn.RotateTo(360, 500, Easing.Linear);
                    imageBtn.Rotation = 0;
                });

        }

        private async void animateLocation()
        {
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await locationBtn.RotateTo(360, 500, Easing.Linear);
                    locationBtn.Rotation = 0;
                });

        }

        private async void animateMicrophone()
        {
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await microphoneBtn.RotateTo(45, 100, Easing.Linear);
                    microphoneBtn.Rotation = 0;
                });
        }

        private async void animateAudioUploading()
        {
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await microphoneBtn.RotateTo(360, 1000, Easing.Linear);
                    microphoneBtn.Rotation = 0;
                });
        }

        private void removeCameraAndGalleryAnimations()
        {
            cameraCompleted = true;
            galleryCompleted = true;
        }

        /// <summary>
        /// Disabling the button first blocks double taps. Example: text "   " with no attachment,
        /// location or audio fails the check, shows the alert, and reset re-enables the button.
        /// </summary>
        private async void sendMessage()
        {
            sendBtn.IsEnabled = false;
            if (String.IsNullOrWhiteSpace(msgInput.Text) && attachmentFileName == null && locationData == null && audioFileName == null)
            {
                await DisplayAlert("Error", "Please provide message.", "OK");
                reset();
            }
            else
            {
                OnSendTapEvent(sendBtn, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Entered after an upload. If attachmentFileName is non-null, e.g. "abc", it becomes
        /// STORAGEURL + "Attachments%2Fabc_thumb.jpg?alt=media", where %2F is an encoded "/".
        /// Videos preview with a placeholder image instead of the thumbnail.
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
                selectedAttachment.Source = isVideo ? @"fakevideo.png" : Constants.STORAGEURL + "Attachments%2F" + attachmentFileName + "_thumb.jpg?alt=media";
                attachmentFileName = Constants.STORAGEURL + "Attachments%2F" + attachmentFileName + "_thumb.jpg?alt=media";
                locationData = null;
                isImage = !isVideo;
                isLocation = false;
                isAudio = false;
                audioFileName = null;
            }
            else
            {
                // Audio branch: "g.mp4" becomes STORAGEURL + "Attachments%2Fg.mp4?alt=media", and
                // a placeholder icon stands in for the preview.
                audioUploaded = true;
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                msgInput.IsVisible = false;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                selectedAttachment.Source = "fakeaudioblack.png";
                audioFileName = Constants.STORAGEURL + "Attachments%2F" + audioFileName + "?alt=media";
                attachmentFileName = null;
                locationData = null;
                isImage = false;
                isLocation = false;
                isAudio = true;
            }


        }

        /// <summary>
        /// Showing the panel animates scale and fade for 100 ms each; hiding it is immediate, with
        /// no animation.
        /// </summary>
        private async void toggleDeletePanel()
        {
            if (deleteEnabled)
            {
                deletePanel.IsVisible = false;
                deleteEnabled = false;
            }
            else
            {
                deleteEnabled = true;
                deletePanel.IsVisible = true;
                await deletePanel.ScaleTo(1, 100);
                await deletePanel.FadeTo(1, 100);
            }
        }

        /// <summary>
        /// Works the same way as toggleDeletePanel, but for the translation panel and its flag.
        /// </summary>
        private async void toggleTranslatePanel()
        {
            if (translateEnabled)
            {
                translatePanel.IsVisible = false;
                translateEnabled = false;
            }
            else
            {
                translateEnabled = true;
                translatePanel.IsVisible = true;
                await translatePanel.ScaleTo(1, 100);
                await translatePanel.FadeTo(1, 100);
            }
        }

        /// <summary>
        /// Both pickers share one language list. Indexes 0 and 1 give them different starting
        /// languages.
        /// </summary>
        private void loadLanguages()
        {
            LanguageViewModel languages = new LanguageViewModel();
            source.ItemsSource = languages.Languages;
            target.ItemsSource = languages.Languages;
            source.SelectedIndex = 0;
            target.SelectedIndex = 1;

        }

        /// <summary>
        /// Fades the panel out over 250 ms and snaps it back to full opacity in 0 ms, repeating
        /// until translateCompleted is set, which gives a blinking effect.
        /// </summary>
        private async void animateTranslate()
        {
            Device.BeginInvokeOnMainThread(
                   async () =>
                   {
                       while (!translateCompleted)
                       {
                           await translatingPanel.FadeTo(0, 250);
                           await translatingPanel.FadeTo(1, 0);
                       }
                   });
        }

        /// <summary>
        /// Runs synchronously on the calling thread, using the source and target pickers' language
        /// codes.
        /// </summary>
        private TranslateModel translate(string text)
        {
            LanguageModel _source = (LanguageModel)source.SelectedItem;
            LanguageModel _target = (LanguageModel)target.SelectedItem;
            return new TranslateController().GetTranslatedModel(text, _source.Code, _target.Code);
        }

        /// <summary>
        /// A null language code falls back to "tr". The text is URL-encoded first, so "hi there"
        /// becomes "hi+there" in the q parameter.
        /// </summary>
        private void playText(string message, string audioCode)
        {
            if (audioCode == null)
            {
                audioCode = "tr";
            }
            string encodedMessage = System.Net.WebUtility.UrlEncode(message);
            string audio_url = Constants.SERVER + "translate_tts?ie=UTF-8&q=" + encodedMessage + "&tl=" + audioCode + "&client=tw-ob";

            DependencyService.Get<IMultimediaUtil>().playAudio(audio_url, false);
        }

        private void playAudio(string url)
        {
            DependencyService.Get<IMultimediaUtil>().playAudio(url, false);
        }

        /// <summary>
        /// DesiredAccuracy is given in metres. Any exception from the position request shows an
        /// alert, sets locationCompleted and returns null, so callers only need a null check.
        /// </summary>
        public async Task<Position> GetCurrentLocation()
        {
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            Position position;
            try
            {
                position = await locator.GetPositionAsync(null);
            }
            catch
            {
                await DisplayAlert("Hata", "Konum bilginiz alınamadı lütfen daha sonra tekrar deneyin.", "Tamam");
                locationCompleted = true;
                return null;
            }


            if (position == null)
                return null;

            return position;

        }

        private void readMessage()
        {
            // Uses the same conversation key as the constructor, so messages are marked read for
            // this chat.
            new MessagesController().readMessages(_messageData.IsGroup == Constants.ISNOTGROUP ? _messageData.PhoneNumber : _messageData.ID.ToString(), this);
        }

        
        private async void checkDisability()
        {
            // The result arrives some time after construction; until then, isDisabledUser reads
            // false.
            isDisabledUser = await new ContactsController().IsDisabledMe(_messageData.PhoneNumber);
        }


    }

}
