/*
 * Lets the user reassign a task to another contact. The constructor fills the Assigned list with
 * contacts and wires the save button. The click handler checks that the current user is the task's
 * assigner or assignee, updates the static _taskReference and saves it through TaskController with
 * the "changeassigned" tab. On success it refreshes the IRefreshable passed in, on the main
 * thread, and the page removes itself.
 */
using System;
using System.Linq;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace HappyMessenger.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskAssignView : ContentPage {
        /// <summary>
        /// Static, so it is shared by every instance and must be set before save is clicked; the
        /// handler changes it in place.
        /// </summary>
        public static TasksModel _taskReference;
        private IRefreshable _classReference;
        private bool loadingCompleted = false;
        /// <summary>
        /// Blocks a second save while one is still awaiting, so repeated taps send one request;
        /// each exit path resets it.
        /// </summary>
        private bool isSaving = false;
        public TaskAssignView(IRefreshable classReference) {
            _classReference = classReference;
            InitializeComponent ();
            loadAssignList();
            bindEvents();
        }

        private void bindEvents() {
            saveAssigned.Clicked += SaveAssigned_Clicked;
        }

        private async void SaveAssigned_Clicked(object sender, EventArgs e) {
           
            if(!isSaving) {
                isSaving = true;
                if( _taskReference.Assigned == Constants.USERPHONENUMBER ||
                    _taskReference.Assigner == Constants.USERPHONENUMBER) {
                    // Cleared before animateLoading starts, otherwise a flag left true by an
                    // earlier save would end the fade loop at once.
                    loadingCompleted = false;
                    loadingPanel.IsVisible = true;
                    animateLoading();
                    var selectedItem = (ListModel)Assigned.SelectedItem;
                    // With no contact selected, the handler hides the loading panel and returns
                    // without saving or showing any message.
                    if (selectedItem == null) {
                        loadingCompleted = true;
                        loadingPanel.IsVisible = false;
                        isSaving = false;
                        return;
                    }

                    _taskReference.Assigner = Constants.USERPHONENUMBER;
                    _taskReference.Assigned = selectedItem.PhoneNumber;
                    // The new assignee is added as a follower only if no existing follower has the
                    // same phone number, so followers hold no duplicates.
                    if (_taskReference.Followers.Where(x => x.PhoneNumber == selectedItem.PhoneNumber).Count() == 0) {
                        _taskReference.Followers.Add(new TaskFollowersModel { DisplayName = selectedItem.Title, PhoneNumber = selectedItem.PhoneNumber});
                    }
                    if (await new TaskController().AddTask(_taskReference, tab: "changeassigned")) {
                        loadingCompleted = true;
                        loadingPanel.IsVisible = false;
                        isSaving = false;
                        if (this._classReference != null) {
                            Device.BeginInvokeOnMainThread(() => {
                                _classReference.refresh();
                            });
                        }
                        await Task.Delay(100);  
                        await DisplayAlert("", "Görevli başarıyla atandı!", "Tamam");
                        Navigation.RemovePage(this);
                    }
                    else {
                        loadingCompleted = true;
                        loadingPanel.IsVisible = false;
                        isSaving = false;
                        await DisplayAlert("Hata", "Beklenmeyen bir hata oluştu! Lütfen daha sonra tekrar deneyin.", "Tamam");
                    }
                }
                else {
                    isSaving = false;
                    await DisplayAlert("Hata", "Bu görev için görevlendirme yapmaya yetkili değilsiniz", "Tamam");
                }
            }
        }

        private void loadAssignList() {
            ContactsController cc = new ContactsController();
            Assigned.ItemsSource = cc.GetContactsExpectMe();
        }

        private async void animateLoading() {
            // Each pass fades the panel out over 600 ms, then makes it opaque again at once. The
            // loop runs until loadingCompleted is set, and any exception ends it.
            while(!loadingCompleted) {
                try {
                    await loadingPanel.FadeTo(0, 600);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch {
                    break;
                }
            }
        }
    }
}
