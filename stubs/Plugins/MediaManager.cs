// Stand-in for Plugin.MediaManager(.Forms): playing is reported to the device host's log ("playing <url>"); the player keeps its file, status and position.
using System;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions.Implementations;
using Xamarin.Forms;

namespace Plugin.MediaManager
{
    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }
}

namespace Plugin.MediaManager.Abstractions.Implementations
{
    class MediaManagerImplementation : IMediaManager, IPlaybackController, IVideoPlayer
    {
        string url;
        TimeSpan position;

        public MediaManagerImplementation() => PlaybackController = this;

        public IPlaybackController PlaybackController { get; set; }
        public IVideoPlayer VideoPlayer => this;
        public MediaPlayerStatus Status { get; private set; }
        public event EventHandler<PlayingChangedEventArgs> PlayingChanged;
        /// <summary>
        /// Never raised here, whereas the plugin raises MediaFinished when playback reaches the
        /// end.
        /// </summary>
        public event EventHandler<MediaFinishedEventArgs> MediaFinished;

        public Task Play(string url, MediaFileType fileType)
        {
            this.url = url;
            position = TimeSpan.Zero;
            Status = MediaPlayerStatus.Stopped;
            return Play();
        }

        public Task Play()
        {
            if (url != null && Status != MediaPlayerStatus.Playing)
            {
                Status = MediaPlayerStatus.Playing;
                Xamarin.Forms.Internals.UiHost.Log("playing " + url);
                // Raised once per start, with zero duration and a position that never advances;
                // the plugin keeps raising PlayingChanged as playback progresses.
                PlayingChanged?.Invoke(this, new PlayingChangedEventArgs(position, TimeSpan.Zero));
            }
            return Task.CompletedTask;
        }

        public Task Pause()
        {
            Status = MediaPlayerStatus.Paused;
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            Status = MediaPlayerStatus.Stopped;
            position = TimeSpan.Zero;
            return Task.CompletedTask;
        }

        public Task SeekTo(double seconds)
        {
            position = TimeSpan.FromSeconds(seconds);
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.MediaManager.Abstractions
{
    public interface IMediaManager
    {
        IPlaybackController PlaybackController { get; set; }
        IVideoPlayer VideoPlayer { get; }
        MediaPlayerStatus Status { get; }
        event EventHandler<PlayingChangedEventArgs> PlayingChanged;
        event EventHandler<MediaFinishedEventArgs> MediaFinished;
        Task Play(string url, MediaFileType fileType);
    }

    public interface IPlaybackController
    {
        Task Play();
        Task Pause();
        Task Stop();
        Task SeekTo(double seconds);
    }

    public interface IVideoPlayer
    {
        event EventHandler<MediaFinishedEventArgs> MediaFinished;
    }
}

namespace Plugin.MediaManager.Abstractions.Enums
{
    public enum MediaFileType { Video }

    public enum MediaPlayerStatus { Stopped, Paused, Playing }

    public enum VideoAspectMode { None, AspectFill }
}

namespace Plugin.MediaManager.Abstractions.EventArguments
{
    public class PlayingChangedEventArgs : EventArgs
    {
        public PlayingChangedEventArgs(TimeSpan position, TimeSpan duration)
        {
            Position = position;
            Duration = duration;
        }

        public TimeSpan Position { get; }
        public TimeSpan Duration { get; }
    }

    public class MediaFinishedEventArgs : EventArgs
    {
    }
}

namespace Plugin.MediaManager.Forms
{
    public class VideoView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoView), null);

        public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public VideoAspectMode AspectMode { get; set; }
    }
}
