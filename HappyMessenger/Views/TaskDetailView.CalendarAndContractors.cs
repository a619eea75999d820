/*
 * Shows the current task as a tabbed page: a calendar tab coloured by the task's status, plus five
 * fixed contractor slots, each an image and a name label, filled from the task's assigned
 * employees. The constructor does several things. It stores the instance in a static field and
 * refreshes employees on a background thread. It queues slot filling and calendar refresh on the
 * main thread. It also subscribes a handler to TaskManager's current-task change event, and that
 * handler reapplies the status colour and the slots. OnAppearing and OnDisappearing attach and
 * detach that stored handler. RefreshTaskEmployee and SetAllAssignedContractors take the same
 * lock, so they never run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using HappyMessenger.AppModels;
using HappyMessenger.ViewModels;
using HappyMessenger.ViewModels.Calendar;
using HappyMessengerLibrary;
using HappyMessengerLibrary.Extension;
using HappyMessengerLibrary.Interfaces;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
    {
        /// <summary>
        /// Holds the most recently constructed page and is returned by GetCurrentTaskDetail. Each
        /// new page overwrites it.
        /// </summary>
        private static TaskDetailView _taskDetailView;
        private object isRefreshingLock;

        private int currentTab;
        /// <summary>
        /// The handler is kept in a field so that the same delegate instance can be removed in
        /// OnDisappearing and added again in OnAppearing.
        /// </summary>
        private Action<AppTask> _currentTaskChanged;
        
        public TaskDetailView ()
        {
            _taskDetailView = this;
            Debug.WriteLine("TaskDetail showed");
            // This must be created before the Task.Run below, because RefreshTaskEmployee locks on
            // it and locking on null throws.
            isRefreshingLock = new object();
	        InitializeComponent ();
            // The employee refresh runs off the main thread. The slot fill queued next waits on
            // the same lock, so it cannot read the employee list while that refresh holds the
            // lock.
            System.Threading.Tasks.Task.Run(() => RefreshTaskEmployee());
            Device.BeginInvokeOnMainThread(() => SetAllAssignedContractors());
            Device.BeginInvokeOnMainThread(() => _imageRefresh());
            System.Threading.Tasks.Task.Run(() => _dataRefresh());

            SetTabValues(TaskManager.CurrentTask);

            
            // These resource keys are app-wide, so every page that uses them picks up the new
            // colours.
            Application.Current.Resources["AltoColor"] = Color.FromHex("#FA990A");
            Application.Current.Resources["ItemBackGroundColor"] = Color.FromHex("#EDEDED");
            Application.Current.Resources["SelectedItemColor"] = Color.FromHex("#00C3FF");

            CalendarView calendarView = new CalendarView(TaskManager.CurrentTask, this);
            // Inserting at index 0 makes the calendar the first tab, and it is then selected.
            this.Children.Insert(0, calendarView);
            this.CurrentPage = calendarView;
        }

        /// <summary>
        /// This only subscribes the handler. There is no await, so the method completes
        /// synchronously on the thread it was started on.
        /// </summary>
        public async Task _dataRefresh()
        {
            // The handler ignores its argument and reads TaskManager.CurrentTask instead. A null
            // task returns early, leaving the previous values on screen.
            TaskManager.OnCurrentTaskChanged += _currentTaskChanged = value =>
            {
                if (TaskManager.CurrentTask == null) 
                    return;

                // Labels and images are touched here, so the work is queued on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetTabValues(TaskManager.CurrentTask);
                    SetAllAssignedContractors();
                });
                
            };

        }

        public async Task _imageRefresh()
        {
            foreach (var child in this.Children)
            {
                if (child is CalendarView)
                {
                    (child as CalendarView).refresh();
                }
            }

        }

        /// <summary>
        /// A null argument falls back to the current task. If that is null too, reading StatusColor
        /// throws.
        /// </summary>
        public void SetTabValues(AppTask task)
        {
            Debug.Write("Task Changed");

            if (task == null)
                task = TaskManager.CurrentTask;
            
            UpdateCalendarStatusColor(task.StatusColor);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // If the handler is already attached, removing it first keeps repeated appearances
            // from stacking extra copies. While _dataRefresh has not yet stored it, the field is
            // null and both lines do nothing.
            TaskManager.OnCurrentTaskChanged -= _currentTaskChanged;
            TaskManager.OnCurrentTaskChanged += _currentTaskChanged;
        }

        protected override void OnDisappearing()
        {
            TaskManager.OnCurrentTaskChanged -= _currentTaskChanged;
            base.OnDisappearing();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override void OnCurrentPageChanged()
        {
            // The base call, the bar colouring and the refreshes all run inside the queued action,
            // not directly in this override.
            Device.BeginInvokeOnMainThread(() =>
            {
                base.OnCurrentPageChanged();
                StatusBarColor();
                // The cast relies on PageIsMessageTab returning true only when the current page is
                // a MessagesView.
                if (this.PageIsMessageTab())
                {
                    ((MessagesView)this.CurrentPage).ListRefresh();
                }

                foreach (var child in this.Children)
                {
                    if (child is CalendarView)
                    {
                        (child as CalendarView).refresh();
                    }
                }
            });
        }

        public void StatusBarColor()
        {

            // The comparison is on the exact type, so subclasses do not match. Any other page, or
            // a calendar with no current task, leaves the bar colours as they were.
            Type pageType = this.CurrentPage.GetType();

            if (pageType == typeof(MessagesView))
            {
                BarColor = Color.White;
                BarTextColor = Color.Black;
            }
            else if (pageType == typeof(CalendarView))
            {
                if (TaskManager.CurrentTask != null)
                {
                    BarColor = TaskManager.CurrentTask.StatusColor;
                    BarTextColor = Color.White;
                
                }
            }
        }

        public void RefreshTaskEmployee()
        {
            // The lock is held for the whole refresh, so SetAllAssignedContractors waits until it
            // finishes.
            lock (isRefreshingLock)
            {
                if (TaskManager.CurrentTask != null)
                {
                    TaskManager.CurrentTask.RefreshTaskEmployees();
                }
            }
        }

        /// <summary>
        /// Maps assigned employees onto five slots by position, and anything past the fifth is
        /// ignored. For example, with two assignments, slots 1 and 2 get those names and pictures,
        /// and slots 3 to 5 are cleared to an empty label and the error image.
        /// </summary>
        public void SetAllAssignedContractors()
        {
            lock (isRefreshingLock)
            {
                List<AppEmployeeJob> assignedEmps = new List<AppEmployeeJob>();
                if (TaskManager.CurrentTask != null)
                    if (TaskManager.CurrentTask.AssignedEmployees != null)
                    {
                        // Copying to a list gives a stable snapshot to index into during the loop.
                        assignedEmps = TaskManager.CurrentTask.AssignedEmployees.ToList();
                    }
                
                for (int i = 0; i < 5; i++)
                {
                    if (i < assignedEmps.Count())
                    {
                        AppEmployeeJob assignedJob = assignedEmps[i];
                        
                        switch (i)
                        {
                            case 0:
                                // A slot is rewritten only when its name differs. A new picture
                                // under the same name is not picked up here; RefreshImage handles
                                // that.
                                if (!Helpers.IsEqual(assignedJob?.Employee?.FullName, Label1.Text))
                                {
                                    ContractorImage1.Source = assignedJob?.Employee?.ProfilePictureUrl;
                                    Label1.Text = assignedJob?.Employee?.FullName;
                                }
                                    
                                break;
                            case 1:
                                if (!Helpers.IsEqual(assignedJob?.Employee?.FullName, Label2.Text))
                                {
                                    ContractorImage2.Source = assignedJob?.Employee?.ProfilePictureUrl;
                                    Label2.Text = assignedJob?.Employee?.FullName;
                                }
                                
                                break;
                            case 2:
                                if (!Helpers.IsEqual(assignedJob?.Employee?.FullName, Label3.Text))
                                {
                                    ContractorImage3.Source = assignedJob?.Employee?.ProfilePictureUrl;
                                    Label3.Text = assignedJob?.Employee?.FullName;
                                }
                                break;
                            case 3:
                                if (!Helpers.IsEqual(assignedJob?.Employee?.FullName, Label4.Text))
                                {
                                    ContractorImage4.Source = assignedJob?.Employee?.ProfilePictureUrl;
                                    Label4.Text = assignedJob?.Employee?.FullName;
                                }
                                break;
                            case 4:
                                if (!Helpers.IsEqual(assignedJob?.Employee?.FullName, Label5.Text))
                                {
                                    ContractorImage5.Source = assignedJob?.Employee?.ProfilePictureUrl;
                                    Label5.Text = assignedJob?.Employee?.FullName;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:
                                // Comparing with "" means a slot that is already cleared is not
                                // reassigned on every call.
                                if (!Helpers.IsEqual("", Label1.Text))
                                {
                                    ContractorImage1.Source = "HappyMessenger.Content.error.png";
                                    Label1.Text = "";
                                }
                                break;
                            case 1:
                                if (!Helpers.IsEqual("", Label2.Text))
                                {
                                    ContractorImage2.Source = "HappyMessenger.Content.error.png";
                                    Label2.Text = "";
                                }
                                break;
                            case 2:
                                if (!Helpers.IsEqual("", Label3.Text))
                                {
                                    ContractorImage3.Source = "HappyMessenger.Content.error.png";
                                    Label3.Text = "";
                                }
                                break;
                            case 3:
                                if (!Helpers.IsEqual("", Label4.Text))
                                {
                                    ContractorImage4.Source = "HappyMessenger.Content.error.png";
                                    Label4.Text = "";
                                }
                                break;
                            case 4:
                                if (!Helpers.IsEqual("", Label5.Text))
                                {
                                    ContractorImage5.Source = "HappyMessenger.Content.error.png";
                                    Label5.Text = "";
                                }
                                break;
                        }
                    }
                }
                
            }
        }
        
        public void UpdateCalendarStatusColor(Color color)
        {
            // Every CalendarView tab gets the colour. Other child pages are skipped.
            foreach (Page child in Children)
            {
                if (child is CalendarView)
                {
                    ((CalendarView)child).UpdateStatusColor(color);
                }
            }
        }

        public static TaskDetailView GetCurrentTaskDetail()
        {
            return _taskDetailView;
        }

        /// <summary>
        /// Satisfies IRefreshable and does nothing.
        /// </summary>
        public void Refresh()
        {
        }

        public event EventHandler<NavigationDelegationArgs> OnNavigationRequest;

        public void RefreshImage()
        {
            // The background task only queues the real work back onto the main thread.
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Unlike SetAllAssignedContractors, this reassigns all five images whether or
                    // not the names changed. Slot numbers passed to GetProfilePic start at 1.
                    ContractorImage1.Source = this.GetProfilePic(1);
                    ContractorImage2.Source = this.GetProfilePic(2);
                    ContractorImage3.Source = this.GetProfilePic(3);
                    ContractorImage4.Source = this.GetProfilePic(4);
                    ContractorImage5.Source = this.GetProfilePic(5);
                });
            });
        }
    }
}
