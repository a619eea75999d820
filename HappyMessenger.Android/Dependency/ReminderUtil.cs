/*
 * Schedules a local alarm thirty minutes before a task's end date. The alarm broadcasts to
 * AlarmReceiver with the task's title, a message and a hash-based id.
 */
using HappyMessenger.Droid.Dependency;
using HappyMessenger.Droid.Services;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Java.Util;
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms;

[assembly: Dependency(typeof(ReminderUtil))]
namespace HappyMessenger.Droid.Dependency
{
    public class ReminderUtil : IReminderUtil
    {
        public void AddEvent(TasksModel task)
        {
            // When the reminder time is now or past, nothing is scheduled.
            if (task.EndDate.AddMinutes(-30) <= DateTime.Now)
                return;

            Intent intent = new Intent(Forms.Context, typeof(AlarmReceiver));
            intent.PutExtra("message", task.Title + " görevinin süresinin dolmasına 30dk kaldı.");
            intent.PutExtra("title", task.Title);
            intent.PutExtra("id", task.ID.GetHashCode());
            // The request code is the task ID's hash, and UpdateCurrent refreshes the extras.
            // Adding the same task again therefore reuses the PendingIntent, and the alarm is
            // replaced, not duplicated.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Forms.Context, task.ID.GetHashCode(), intent, PendingIntentFlags.UpdateCurrent);

            AlarmManager alarmManager = (AlarmManager)Forms.Context.GetSystemService(Context.AlarmService);
            alarmManager.Set(AlarmType.RtcWakeup, GetDateTimeMS(task.EndDate.AddMinutes(-30)), pendingIntent);
        }

        /// <summary>
        /// Starts from the current time, so seconds and milliseconds are carried over from now.
        /// Java months are zero-based, so March becomes 2.
        /// </summary>
        private long GetDateTimeMS(DateTime date)
        {
            Calendar calendar = Calendar.GetInstance(Java.Util.TimeZone.Default);
            calendar.Set(CalendarField.DayOfMonth, date.Day);
            calendar.Set(CalendarField.HourOfDay, date.Hour);
            calendar.Set(CalendarField.Minute, date.Minute);
            calendar.Set(CalendarField.Month, date.Month - 1);
            calendar.Set(CalendarField.Year, date.Year);
            return calendar.TimeInMillis;
        }
    }
}
