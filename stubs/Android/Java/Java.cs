// Stand-in for Mono.Android: the Java bindings (java.lang.Object, java.io.File, java.util.Calendar) the app calls.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing, where the binding releases the Java peer's handle.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Util
{
    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12 }

    public class TimeZone : Java.Lang.Object
    {
        internal TimeZoneInfo Info;
        public static TimeZone Default => new TimeZone { Info = TimeZoneInfo.Local };
    }

    public class Calendar : Java.Lang.Object
    {
        TimeZoneInfo _zone;
        readonly int[] _fields = new int[13];
        DateTime _rest;

        /// <summary>
        /// Only year, month, day, hour and minute are filled in, and fields cannot be read back.
        /// </summary>
        public static Calendar GetInstance(TimeZone zone)
        {
            var c = new Calendar { _zone = zone.Info };
            var t = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone.Info);
            c._rest = t;
            c.Set(CalendarField.Year, t.Year); c.Set(CalendarField.Month, t.Month - 1); c.Set(CalendarField.DayOfMonth, t.Day);
            c.Set(CalendarField.HourOfDay, t.Hour); c.Set(CalendarField.Minute, t.Minute);
            return c;
        }

        public void Set(CalendarField field, int value) => _fields[(int)field] = value;

        // Lenient like java.util.Calendar: fields out of range roll over; seconds are kept from the moment it was made.
        public long TimeInMillis
        {
            get
            {
                var t = new DateTime(_fields[1], 1, 1).AddMonths(_fields[2]).AddDays(_fields[5] - 1).AddHours(_fields[11])
                    .AddMinutes(_fields[12]).AddSeconds(_rest.Second).AddMilliseconds(_rest.Millisecond);
                return new DateTimeOffset(t, _zone.GetUtcOffset(t)).ToUnixTimeMilliseconds();
            }
        }
    }
}
