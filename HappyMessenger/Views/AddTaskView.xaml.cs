/*
 * A page for creating a task: it fills two contact pickers, checks the form when Save is clicked,
 * builds a task with a follower list and hands it to a TaskController. The isSaving flag stops
 * overlapping saves, and the loadingCompleted flag tells the fading loading panel when to stop. On
 * success the page refreshes the caller it was given and removes itself from the navigation stack.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTaskView : ContentPage
    {
        public AddTaskView(IRefreshable classReference)
        {
            // The caller is kept so it can be refreshed after a successful save.
            _classReference = classReference;
            // InitializeComponent must run before any named control below is touched, or those
            // fields are still null.
            InitializeComponent();

            // Both pickers start on the shared static date, so start and end begin on the same
            // day.
            startDate.Date = _date;
            endDate.Date = _date;
            AssignedTo.BackgroundColor = Color.FromHex("#EFEFEF");
            Followers.BackgroundColor = Color.FromHex("#EFEFEF");

            // Pickers are filled before Save is wired, so a click always meets populated sources.
            loadTaskData();
            bindEvents();
        }

        /// <summary>
        /// Being static, this is set once when the type is first used and is shared by every
        /// instance of the page.
        /// </summary>
        public static DateTime _date = DateTime.Now;
        private IRefreshable _classReference;

        private void bindEvents()
        {
            this.saveBtn.Clicked += SaveBtn_Clicked;
        }

        private void SaveBtn_Clicked(object sender, EventArgs e)
        {
            saveTask();
        }

        private void loadTaskData()
        {
            // The same list instance backs both pickers.
            var contacts = new ContactsController().GetContactsExpectMe();
            
            AssignedTo.ItemsSource = contacts;
            Followers.ItemsSource = contacts;
        }

        /// <summary>
        /// This is async void, so callers cannot await it; the isSaving flag is what keeps a second
        /// Save click from starting another save while awaits are pending.
        /// </summary>
        private async void saveTask()
        {
            bool _isSuccess = false;

            try
            {
                if (!isSaving)
                {
                    isSaving = true;

                    // Counts failed checks; every check runs, so all bad fields turn red in one
                    // pass.
                    int _error = 0;
                    string _taskTitle = taskTitle.Text;
                    string _description = description.Text;
                    DateTime _startDate = startDate.Date;
                    TimeSpan _startTime = startTime.Time;
                    DateTime _endDate = endDate.Date;
                    TimeSpan _endTime = endTime.Time;

                    // Date and time are joined, converted to UTC and shifted by three hours. Both
                    // ends get the same shift, so the check below orders them like the UTC values:
                    // a start of 10:00 and an end of 09:00 on the same day fails.
                    DateTime _sTime = _startDate.Add(_startTime);
                    _sTime = _sTime.ToUniversalTime();
                    DateTime _startdate = _sTime.AddHours(3);

                    DateTime _eTime = _endDate.Add(_endTime);
                    _eTime = _eTime.ToUniversalTime();
                    DateTime _enddate = _eTime.AddHours(3);

                    if (string.IsNullOrEmpty(_taskTitle))
                    {
                        taskTitle.BackgroundColor = Color.Red;
                        _error++;
                    }
                    else
                    {
                        // Resetting to Default clears the red from an earlier failed attempt.
                        taskTitle.BackgroundColor = Color.Default;
                    }
                    if(_startdate > _enddate)
                    {
                        startDate.BackgroundColor = Color.Red;
                        endDate.BackgroundColor = Color.Red;
                        startTime.BackgroundColor = Color.Red;
                        endTime.BackgroundColor = Color.Red;

                        _error++;
                    }
                    else
                    {
                        startDate.BackgroundColor = Color.Default;
                        endDate.BackgroundColor = Color.Default;
                        startTime.BackgroundColor = Color.Default;
                        endTime.BackgroundColor = Color.Default;
                    }

                    object _assignedUser = AssignedTo.SelectedItem;
                    if(_assignedUser == null)
                    {
                        this.AssignedTo.BackgroundColor = Color.Red;
                        _error++;
                    }
                    else
                    {
                        this.AssignedTo.BackgroundColor = Color.Default;
                    }
                    
                    if (string.IsNullOrEmpty(_description))
                    {
                        description.BackgroundColor = Color.Red;
                        _error++;
                    }
                    else
                    {
                        description.BackgroundColor = Color.Default;
                    }

                    // The follower tokens are read here but only used after validation passes.
                    System.Collections.IEnumerable _items = Followers.Tokens;

                    if (_error > 0)
                    {
                        await DisplayAlert("Hata", "Formda hatalar var!", "Tamam");

                        // The flag is cleared before returning so the user can fix the form and
                        // save again.
                        isSaving = false;
                        return;
                    }

                    loadingPanel.IsVisible = true;
                    // loadingCompleted must be false before animateLoading starts, or its loop
                    // exits at once.
                    loadingCompleted = false;
                    animateLoading();

                    TasksModel _tasksModel = new TasksModel();

                    _tasksModel.ID = Guid.NewGuid();
                    _tasksModel.Title = _taskTitle;
                    _tasksModel.Assigned = ((ListModel)_assignedUser).PhoneNumber;
                    _tasksModel.Assigner = Constants.USERPHONENUMBER;
                    _tasksModel.EndDate = _enddate;
                    _tasksModel.IsCompleted = false;
                    _tasksModel.StartDate = _startdate;
                    _tasksModel.SubTasks = new System.Collections.Generic.List<TasksModel>();
                    _tasksModel.Description = _description;

                    System.Collections.Generic.List<TaskFollowersModel> _allfollowers = new System.Collections.Generic.List<TaskFollowersModel>();

                    // Add assigner to task
                    _allfollowers.Add(new TaskFollowersModel
                    {
                        DisplayName = Constants.USERDISPLAYNAME,
                        PhoneNumber = Constants.USERPHONENUMBER
                    });

                    // Add assigned user to task
                    if (_tasksModel.Assigned != Constants.USERPHONENUMBER)
                    {
                        _allfollowers.Add(new TaskFollowersModel
                        {
                            DisplayName = ((ListModel)_assignedUser).Title,
                            PhoneNumber = _tasksModel.Assigned
                        });
                    }

                    // Add other followers to task
                    foreach (ListModel _user in _items)
                    {
                        if (_user.PhoneNumber != _tasksModel.Assigner && _user.PhoneNumber != _tasksModel.Assigned && _allfollowers.Where(x => x.PhoneNumber == _user.PhoneNumber).Count() <= 0)
                        {
                            _allfollowers.Add(new TaskFollowersModel
                            {
                                DisplayName = _user.Title,
                                PhoneNumber = _user.PhoneNumber
                            });
                        }
                    }
                    _tasksModel.Followers = _allfollowers;

                    TaskController _taskController = new TaskController();
                    _isSuccess = await _taskController.AddTask(_tasksModel, "add");

                    // The animation loop is stopped and the panel hidden before any alert shows.
                    loadingCompleted = true;
                    loadingPanel.IsVisible = false;

                    if (_isSuccess)
                    {
                        isSaving = false;
                        await DisplayAlert("", "Görev başarıyla oluşturuldu.", "Tamam");

                        // The caller is refreshed before this page is removed.
                        _classReference.refresh();
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Hata", "Görev oluşturulurken bir hata oluştu! Lütfen daha sonra tekrar deneyin.", "Tamam");

                        isSaving = false;
                    }
                }
            }
            catch (Exception)
            {
                // Resetting both flags here lets the animation end and lets a later save go ahead
                // after any failure.
                loadingCompleted = true;
                loadingPanel.IsVisible = false;
                await DisplayAlert("Hata", "Görev oluşturulken beklenmeyen bir hata oluştu! Lütfen daha sonra tekrar deneyin.", "Tamam");

                isSaving = false;
            }
        }

        /// <summary>
        /// Started without being awaited, this runs beside the save. Each pass fades the panel out
        /// over 600 ms and then sets it straight back to fully visible. The loop checks
        /// loadingCompleted only between passes, so it may finish one more fade after the flag is
        /// set.
        /// </summary>
        private async void animateLoading()
        {
            while (!loadingCompleted)
            {
                try
                {
                    await loadingPanel.FadeTo(0, 600);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch
                {
                    // A failing animation ends the loop instead of repeating the error.
                    break;
                }
            }
        }

        bool loadingCompleted;
        bool isSaving;
    }
}
