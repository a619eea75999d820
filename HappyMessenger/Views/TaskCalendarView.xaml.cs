/*
 * Shows a calendar of tasks and, under it, a list of the tasks that span the selected day, headed
 * by an add-task entry. Tasks are fetched asynchronously when the page is built and on refresh,
 * then mapped into the collection bound to the calendar, and the list is rebuilt for today.
 * Tapping an entry sets a static field on the target page and then pushes the add or detail page,
 * passing this page as its IRefreshable.
 */
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskCalendarView : ContentPage, IRefreshable
    {
        /// <summary>
        /// Replaced wholesale by each load, so the calendar source is reassigned rather than
        /// updated in place.
        /// </summary>
        ObservableCollection<AppointmentsViewModel> appointments = new ObservableCollection<AppointmentsViewModel>();
        public TaskCalendarView()
        {
            InitializeComponent();


            getAppointments();
            bindEvents();
        }

        private void bindEvents()
        {
            AppointmentsListView.ItemTapped += AppointmentsListView_ItemTapped;
        }

        private void calendar_SelectionChanged(object sender, ValueChangedEventArgs<object> e)
        {
            DateTime selectedDate = (DateTime)e.NewValue;
            loadAppointmentList(selectedDate);
        }

        private void AppointmentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            AppointmentsViewModel appointment = (AppointmentsViewModel)e.Item;

            // Guid.Empty marks the add entry built in loadAppointmentList.
            if(appointment.ID == Guid.Empty)
            {
                // The static field must be set before the page is constructed.
                AddTaskView._date = appointment.StartDate;
                Navigation.PushAsync(new AddTaskView(this));
            }
            else
            {
                TaskDetailView._taskID = appointment.ID;
                Navigation.PushAsync(new TaskDetailView(this));
            }
        }

        /// <summary>
        /// The constructor and refresh return before the tasks arrive, and the list stays empty
        /// until then.
        /// </summary>
        async void getAppointments()
        {
            var res = await new TaskController().GetCalendarTasks();
            

            appointments = new ObservableCollection<AppointmentsViewModel>(res.Select(x => new AppointmentsViewModel()
            {
                ID = x.ID,
                Color = Color.FromHex("#f3562d"),
                EndDate = x.EndDate,
                IsAllDay = false,
                StartDate = x.StartDate,
                Title = x.Title
                
            }));


            calendar.AppointmentsSource = appointments;
            // Resets the list to today, whatever date the calendar shows.
            loadAppointmentList(DateTime.Now);

        }

        void loadAppointmentList(DateTime selectedDate)
        {
            List<AppointmentsViewModel> list = new List<AppointmentsViewModel>();

            // Always first in the list, and it carries the selected date so tapping it passes that
            // date on.
            list.Add(new AppointmentsViewModel() {ID = Guid.Empty, StartDate = selectedDate, EndDate = selectedDate, Title = "Görev Ekle", Color = Color.Green });
            // Compares dates only, inclusively, so a task from the 3rd at 22:00 to the 5th at
            // 01:00 is listed on the 3rd, 4th and 5th.
            var res=  appointments.Where(x => (selectedDate.Date >= x.StartDate.Date) && (selectedDate.Date <= x.EndDate.Date)).ToList();
            list.AddRange(res);
            AppointmentsListView.ItemsSource = new ObservableCollection<AppointmentsViewModel>(list);

        }

        public void refresh()
        {
            getAppointments();
        }
    }
}
