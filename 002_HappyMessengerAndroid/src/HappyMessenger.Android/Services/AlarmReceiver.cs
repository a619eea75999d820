using Android.App;
using Android.Content;

namespace HappyMessenger.Droid.Services
{
    [BroadcastReceiver]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var notification = new Notification.Builder(context)
                .SetContentTitle(intent.GetStringExtra("title"))
                .SetContentText(intent.GetStringExtra("message"))
                .Build();
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            manager.Notify(intent.GetIntExtra("id", 0), notification);
        }
    }
}
