// Stand-in for Mono.Android: the link between the Android stand-in and the device host (the phone's storage, screen and user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    public static class HostBridge
    {
        static string _dataDir = Path.Combine(Path.GetTempPath(), "happymessenger-phone");

        // The phone's storage root (host: --data DIR).
        public static string DataDir
        {
            get { Directory.CreateDirectory(_dataDir); return _dataDir; }
            set { _dataDir = Path.GetFullPath(value); }
        }

        static Type _launcher;

        // Starts an activity as Android does: creates it (the caller), hands it its intent and runs its OnCreate.
        public static Activity Launch(Activity activity, Intent intent = null)
        {
            _launcher ??= activity.GetType();
            activity.Intent = intent ?? new Intent(activity, activity.GetType());
            activity.PerformCreate(null);
            return activity;
        }

        // Pushes shown in the tray; `push N` taps push N: the launcher activity starts again with its data as extras.
        public static readonly List<Dictionary<string, string>> Pushes = new List<Dictionary<string, string>>();

        internal static void Notify(string title, string body, Dictionary<string, string> data)
        {
            int n;
            lock (Pushes) { Pushes.Add(data); n = Pushes.Count; }
            Show($"push {n}: {title}: {body}");
        }

        public static bool TapPush(int n)
        {
            Dictionary<string, string> data;
            lock (Pushes) { if (n < 1 || n > Pushes.Count) return false; data = Pushes[n - 1]; }
            var intent = new Intent(Application.Context, _launcher);
            foreach (var extra in data) intent.PutExtra(extra.Key, extra.Value);
            Launch((Activity)Activator.CreateInstance(_launcher), intent);
            return true;
        }

        // Toasts, notifications, media played: what the phone shows or says.
        public static event Action<string> Shown;

        public static void Show(string line)
        {
            Shown?.Invoke(line);
        }

        // An activity started for result (camera, gallery, speech recogniser) that the user answers.
        public class PendingActivity
        {
            public Activity Activity;
            public Intent Intent;
            public int RequestCode;
            public override string ToString() => "activity " + Intent + " (request " + RequestCode + ")";
        }

        public static PendingActivity Pending;

        internal static void Start(Activity activity, Intent intent, int requestCode)
        {
            Pending = new PendingActivity { Activity = activity, Intent = intent, RequestCode = requestCode };
            Show("waiting for " + Pending);
        }

        // `file PATH`: the photographed or picked file. A camera intent gets the file written where its "output" extra says.
        public static bool CompleteWithFile(string path)
        {
            var p = Take();
            if (p == null) return false;
            if (!System.IO.File.Exists(path)) { p.Activity.DeliverResult(p.RequestCode, Result.Canceled, null); return true; }
            var target = (p.Intent.Inner ?? p.Intent).GetExtra("output") as Android.Net.Uri;
            if (target != null) { Directory.CreateDirectory(Path.GetDirectoryName(target.Path)); System.IO.File.Copy(path, target.Path, true); }
            var data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) };
            p.Activity.DeliverResult(p.RequestCode, Result.Ok, data);
            return true;
        }

        // `say TEXT`: the speech recogniser's result.
        public static bool CompleteWithSpeech(string text)
        {
            var p = Take();
            if (p == null) return false;
            var data = new Intent();
            data.PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { text });
            p.Activity.DeliverResult(p.RequestCode, Result.Ok, data);
            return true;
        }

        static PendingActivity Take() { var p = Pending; Pending = null; return p; }

        // Alarms set through AlarmManager, fired by the host when due (or all at once with `alarm`).
        public class Alarm
        {
            public long TriggerAtMillis;
            public PendingIntent Operation;
            public DateTime Due => DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).LocalDateTime;
        }

        public static readonly List<Alarm> Alarms = new List<Alarm>();

        internal static void SetAlarm(long triggerAtMillis, PendingIntent operation)
        {
            lock (Alarms)
            {
                Alarms.RemoveAll(a => a.Operation.Same(operation));
                Alarms.Add(new Alarm { TriggerAtMillis = triggerAtMillis, Operation = operation });
            }
        }

        // Sends the broadcast of each alarm that is due (all of them when `all`); returns how many fired.
        public static int FireDueAlarms(bool all)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            List<Alarm> due;
            lock (Alarms)
            {
                due = Alarms.Where(a => all || a.TriggerAtMillis <= now).OrderBy(a => a.TriggerAtMillis).ToList();
                Alarms.RemoveAll(due.Contains);
            }
            foreach (var a in due) a.Operation.Send();
            return due.Count;
        }
    }
}
