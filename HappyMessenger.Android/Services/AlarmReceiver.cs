/*
 * Posts a notification when a broadcast arrives, taking its title, text and notification id from
 * the intent's extras.
 */
using Android.App;
using Android.Content;

namespace HappyMessenger.Droid.Services
{
    [BroadcastReceiver]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // Re-creating a channel with an existing id leaves it in place, so this runs on every
            // broadcast. The id must match the one given to the builder.
            manager.CreateNotificationChannel(new NotificationChannel("reminders", "Hatırlatmalar", NotificationImportance.Default));
            var notification = new Notification.Builder(context, "reminders")
                .SetSmallIcon(Android.Resource.Drawable.IcLockIdleAlarm)
                .SetContentTitle(intent.GetStringExtra("title"))
                .SetContentText(intent.GetStringExtra("message"))
                .Build();
            // A missing id extra falls back to 0; a later notification with the same id replaces
            // the earlier one.
            manager.Notify(intent.GetIntExtra("id", 0), notification);
        }
    }
}
