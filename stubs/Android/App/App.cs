// Stand-in for Mono.Android: Android.App (Activity, Application, alarms, pending intents, notifications shown on the host).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum AlarmType { RtcWakeup = 0 }
    [Flags] public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    public class Activity : Context
    {
        /// <summary>
        /// Each new activity becomes Application.Context here, whereas on Android that is the
        /// application object, not an activity.
        /// </summary>
        public Activity() { Application.Context = this; }

        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void StartActivityForResult(Intent intent, int requestCode) => HostBridge.Start(this, intent, requestCode);
        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public static class Application
    {
        static Context _context;
        public static Context Context { get => _context ??= new Context(); internal set => _context = value; }
    }

    public class PendingIntent : Java.Lang.Object
    {
        Context _context;
        int _requestCode;
        Intent _intent;

        /// <summary>
        /// The flags are ignored and every call builds a new object. Android instead returns the
        /// matching existing PendingIntent and, with UpdateCurrent, updates its extras.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { _context = context, _requestCode = requestCode, _intent = intent };

        internal bool Same(PendingIntent other) =>
            other._requestCode == _requestCode && other._intent.Component == _intent.Component && other._intent.Action == _intent.Action;

        internal void Send() => ((BroadcastReceiver)Activator.CreateInstance(_intent.Component)).OnReceive(_context, _intent);

        public override string ToString() => _intent.ToString();
    }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// The alarm type is ignored and the trigger is always read as wall-clock milliseconds.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => HostBridge.SetAlarm(triggerAtMillis, operation);
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public readonly string Id;
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title, Text, ChannelId;
        public int SmallIcon;

        public class Builder
        {
            readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Notification Build() => _n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        static readonly System.Collections.Generic.HashSet<string> channels = new System.Collections.Generic.HashSet<string>();

        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels.Add(channel.Id); }

        // Like a current Android: a notification needs a small icon, and one posted to a channel the app never created is not shown.
        public void Notify(int id, Notification notification)
        {
            if (notification.SmallIcon == 0) throw new ArgumentException("Invalid notification (no valid small icon)");
            lock (channels) if (notification.ChannelId == null || !channels.Contains(notification.ChannelId)) return;
            HostBridge.Show("notification: " + notification.Title + ": " + notification.Text);
        }
    }
}

namespace Android
{
    // The platform's own resources (android.R).
    public partial class Resource
    {
        public static class Drawable
        {
            public const int IcLockIdleAlarm = 17301550;
        }
    }
}
