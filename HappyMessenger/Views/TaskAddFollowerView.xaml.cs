/*
 * Lets the user pick contacts as followers of a task and saves them. The constructor fills the
 * Followers token list with contacts and wires the save button. On save, each chosen contact not
 * already on the static _taskReference is added to its Followers, and the task is sent through
 * TaskController.AddTask with "addfollower". On success the IRefreshable passed in is refreshed
 * and the page removes itself; on failure an alert is shown and the page stays open.
 */
using HappyMessengerLibrary.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskAddFollowerView : ContentPage
    {
        /// <summary>
        /// Static and shared by every instance; callers must set it before Save is clicked, since
        /// the handler reads its Followers directly.
        /// </summary>
        public static TasksModel _taskReference = null;
        HappyMessengerLibrary.Interfaces.IRefreshable _classReference;
        private bool loadingCompleted = false;
        private bool isSaving = false;
        public TaskAddFollowerView(HappyMessengerLibrary.Interfaces.IRefreshable classReference)
        {
            _classReference = classReference;
            InitializeComponent();
            loadContacts();
            bindEvents();
        }

        private void bindEvents()
        {
            this.saveFollowers.Clicked += SaveFollowers_Clicked;
        }

        private async void SaveFollowers_Clicked(object sender, EventArgs e)
        {
            // Ignores taps while a save is in progress, so a second tap during the await cannot
            // add or send the task twice.
            if (isSaving == false)
            {
                isSaving = true;
                loadingCompleted = false;
                loadingPanel.IsVisible = true;
                foreach (ListModel follower in this.Followers.Tokens)
                {
                    // Matches on phone number only: if the task already has X and the tokens are X
                    // and Y, only Y is added.
                    if (_taskReference.Followers.Where(x => x.PhoneNumber == follower.PhoneNumber).Count() == 0)
                    {
                        _taskReference.Followers.Add(new TaskFollowersModel
                        {
                            PhoneNumber = follower.PhoneNumber,
                            DisplayName = follower.Title
                        });
                    }
                }

                HappyMessengerLibrary.Controllers.TaskController tc = new HappyMessengerLibrary.Controllers.TaskController();
                if (await tc.AddTask(_taskReference, "addfollower"))
                {
                    loadingCompleted = true;
                    loadingPanel.IsVisible = false;
                    isSaving = false;
                    // The caller may pass null, in which case no refresh happens.
                    if(_classReference!=null)
                    {
                        _classReference.refresh();
                    }
                    Navigation.RemovePage(this);
                }
                else
                {
                    loadingCompleted = true;
                    loadingPanel.IsVisible = false;
                    isSaving = false;
                    await DisplayAlert("Hata", "Beklenmeyen bir hata oluştu! Daha sonra tekrar deneyin.", "Tamam");
                }
            }
         }

        private void loadContacts()
        {
            HappyMessengerLibrary.Controllers.ContactsController lc = new HappyMessengerLibrary.Controllers.ContactsController();
            this.Followers.ItemsSource = lc.GetContactsExpectMe();
        }

        private async void animateLoading()
        {
            while (loadingCompleted == false)
            {

                try
                {
                    await loadingPanel.FadeTo(0, 600);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch { break; }
            }
        }
    }
}
