// Stand-in for Telerik UI for Xamarin's RadCalendar: holds appointments, lists them by day and raises SelectionChanged when a date is selected.
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public interface IAppointment
    {
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        string Title { get; }
    }

    public class RadCalendar : View
    {
        DateTime? selectedDate;

        public IEnumerable<IAppointment> AppointmentsSource { get; set; }

        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set
            {
                var old = selectedDate;
                selectedDate = value;
                if (old != value)
                    SelectionChanged?.Invoke(this, new ValueChangedEventArgs<object>(value));
            }
        }

        public event EventHandler<ValueChangedEventArgs<object>> SelectionChanged;

        // Each day that has appointments, with their titles.
        public override string ToString()
        {
            var days = (AppointmentsSource ?? Enumerable.Empty<IAppointment>())
                .SelectMany(a => Enumerable.Range(0, Math.Max(0, (a.EndDate.Date - a.StartDate.Date).Days) + 1).Select(d => (Day: a.StartDate.Date.AddDays(d), a.Title)))
                .GroupBy(x => x.Day).OrderBy(g => g.Key)
                .Select(g => g.Key.ToString("yyyy-MM-dd") + ": " + string.Join(", ", g.Select(x => x.Title)));
            return "[takvim " + (selectedDate?.ToString("yyyy-MM-dd") ?? "-") + "] " + string.Join("; ", days);
        }
    }
}
