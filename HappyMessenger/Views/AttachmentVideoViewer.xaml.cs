/*
 * Plays a video attachment on a page with a play/pause button, a seek slider and a forward button,
 * all driving the shared CrossMediaManager instance. The static fields must be set before the page
 * is created, because the constructor and OnAppearing read them to start playback. OnAppearing
 * subscribes to media-manager events and OnDisappearing clears the source, stops playback and
 * removes the same handlers. The playingChanged flag lets the slider tell its own updates apart
 * from user drags.
 */
using System;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;
using Xamarin.Forms;
using HappyMessengerLibrary.Interfaces;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.EventArguments;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentVideoViewer : ContentPage, IImageRefreshor
    {
        /// <summary>
        /// Path of the media to play, read on construction and on each appearance and passed on
        /// when forwarding.
        /// </summary>
        public static string file;
        public static bool isAudio;
        public static bool isVideo;
        /// <summary>
        /// Set by Current_PlayingChanged just before it writes slider.Value, so that write does not
        /// trigger a seek.
        /// </summary>
        private bool playingChanged;

        /// <summary>
        /// Reads the controller from the manager on every access rather than caching it.
        /// </summary>
        private IPlaybackController PlaybackController => CrossMediaManager.Current.PlaybackController;

        public AttachmentVideoViewer()
        {
            InitializeComponent();
            video.Source = file;
            CrossMediaManager.Current.Play(file, MediaFileType.Video);
            CrossMediaManager.Current.PlaybackController = PlaybackController;
            PlaybackController.Play();

            bindEvents();
        }

        private void bindEvents()
        {
            forwardVideoBtn.Clicked += ForwardVideoBtn_Clicked;
            playOrPause.Clicked += PlayOrPause_Clicked;

            slider.ValueChanged += Slider_ValueChanged;
        }
        protected override void OnAppearing()
        {
            // Paired with the removals in OnDisappearing so repeated visits do not stack handlers
            // on the shared manager.
            CrossMediaManager.Current.PlayingChanged += Current_PlayingChanged;
            CrossMediaManager.Current.MediaFinished += Current_MediaFinished;
            CrossMediaManager.Current.VideoPlayer.MediaFinished += VideoPlayer_MediaFinished;
            video.Source = file;
            PlaybackController.Play();
            base.OnAppearing();
        }


        protected override void OnDisappearing()
        {
            video.Source = null;
            PlaybackController.Stop();
            CrossMediaManager.Current.PlayingChanged -= Current_PlayingChanged;
            CrossMediaManager.Current.MediaFinished -= Current_MediaFinished;
            CrossMediaManager.Current.VideoPlayer.MediaFinished -= VideoPlayer_MediaFinished;
            base.OnDisappearing();
        }

        private void Current_MediaFinished(object sender, MediaFinishedEventArgs e)
        {
            playOrPause.Image = "play";
        }

        private void VideoPlayer_MediaFinished(object sender, MediaFinishedEventArgs e)
        {
            playOrPause.Image = "play";
        }

        /// <summary>
        /// Callback from IImageRefreshor that shows a confirmation alert.
        /// </summary>
        async public void ImageUploadedRefresh()
        {
            await DisplayAlert("", "İndirildi!", "Tamam");
        }
        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Playback tick: flag true, so no seek, then reset. User drag: flag false, so it seeks
            // to the new value.
            if (!playingChanged)
            {
                // This if statement will be true when the Slider.Value has changed due to a user touch
                // So we set the position of the controller to e.NewValue
                playingChanged = true;
                // Slider values are seconds, because Maximum is set from the duration in seconds.
                PlaybackController.SeekTo(e.NewValue);
            }
            playingChanged = false;
        }

        private void PlayOrPause_Clicked(object sender, EventArgs e)
        {
            // Any status other than Playing, such as paused or stopped, resumes playback.
            if (CrossMediaManager.Current.Status == MediaPlayerStatus.Playing)
            {
                PlaybackController.Pause();
                playOrPause.Image = "play";
            }
            else
            {
                PlaybackController.Play();
                playOrPause.Image = "pause";
            }
        }

        private void Current_PlayingChanged(object sender, PlayingChangedEventArgs e)
        {
            playOrPause.Image = "pause";
            playingChanged = true;
            // A duration under one second, for example 0.4 or an unknown 0, gives a Maximum of 1,
            // which keeps it above the slider's Minimum.
            slider.Maximum = e.Duration.TotalSeconds < 1 ? 1 : e.Duration.TotalSeconds;
            slider.Value = e.Position.TotalSeconds;
        }

        private void ForwardVideoBtn_Clicked(object sender, EventArgs e)
        {
            // Copies this page's static attachment state into ForwardView's statics before pushing
            // it, and marks the attachment as not an image.
            ForwardView.isVideo = isVideo;
            ForwardView.isAudio = isAudio;
            ForwardView.isImage = false;
            ForwardView.attachmentFile = file;
            Navigation.PushAsync(new ForwardView());
        }
    }
}
