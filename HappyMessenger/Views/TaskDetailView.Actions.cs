/*
 * Partial page logic for a task's detail screen that handles four user actions: toggling
 * completion, removing a follower, uploading an attachment, and deleting the task. Each save goes
 * through a new TaskController, and long saves show a section-specific loading panel with
 * animateLoading before the awaited call. The isCompleteSaving and isFollowerSaving flags are
 * shared with the rest of the page and block re-entry while a save is pending.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace HappyMessenger.Views
{
    public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
    {
        #region Behavior
        private async Task onCompletedTask()
        {
            // Ignores repeated taps while a completion save is still awaiting, so the flag is not
            // toggled twice.
            if (isCompleteSaving)
            {
                return;
            }
            isCompleteSaving = true;
            // Flips the state, so a completed task becomes open again and vice versa.
            if (_loadedTask.IsCompleted)
            {
                _loadedTask.IsCompleted = false;
            }
            else
            {
                _loadedTask.IsCompleted = true;
            }
            detailLoadingPanel.IsVisible = true;
            detailCompleted = false;
            animateLoading("detail");
            await new TaskController().AddTask(_loadedTask, "complete");

            isCompleteSaving = false;
            // The flag is cleared before refresh, so a toggle can be started again after
            // reloading.
            refresh();
        }

        /// <summary>
        /// Async void because it is an event handler; exceptions from the awaited calls are not
        /// caught here.
        /// </summary>
        private async void FollowersListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isFollowerSaving)
            {
                return;
            }
            isFollowerSaving = true;
            var selectedItem = (ListModel)e.Item;

            if(selectedItem.PhoneNumber == _loadedTask.Assigned)
            {
                // Each early return clears the guard first; otherwise every later tap would be
                // ignored.
                isFollowerSaving = false;
                await DisplayAlert("Hata", "Görevli kullanıcıyı takipten çıkartamazsınız!", "Tamam");
                return;
            }
            if (selectedItem.PhoneNumber == _loadedTask.Assigner)
            {
                isFollowerSaving = false;
                await DisplayAlert("Hata", "Görevlendiren kullanıcıyı takipten çıkaramazsınız!", "Tamam");
                return;
            }
            // Removes by phone number, since the tapped ListModel is matched to the follower only
            // through PhoneNumber.
            _loadedTask.Followers.Remove(_loadedTask.Followers.Where(x => x.PhoneNumber == selectedItem.PhoneNumber).FirstOrDefault());
            followersCompleted = false;
            followersLoadingPanel.IsVisible = true;
            animateLoading("followers");
            var controller = new TaskController();
            // The updated follower list is saved first, then the removed number is passed
            // separately with this page.
            await controller.AddTask(_loadedTask, "addfollower");
            await controller.RemoveTask(_loadedTask, selectedItem.PhoneNumber, this);
            followersCompleted = true;
            followersLoadingPanel.IsVisible = false;
            isFollowerSaving = false;
        }

        private async void AddAttachmentsBtn_Clicked(object sender, EventArgs e)
        {
            // A fresh GUID names each upload, so repeated picks don't reuse a file name.
            selectedFileName = Guid.NewGuid().ToString();
            var model = await Xamarin.Forms.DependencyService.Get<IMultimediaUtil>().uploadImage(selectedFileName, false, false);
            if(model != null)
            {
                if(model.FileType == "video")
                {
                    // Clearing the name marks that nothing is pending after a rejected video.
                    selectedFileName = null;
                    await DisplayAlert("Hata", "Ek olarak video gönderemezsiniz.", "Tamam");
                }
                else if(model != null)
                {
                    if (await DisplayAlert("", "Seçtiğiniz dosya yüklenecek devam edilsin mi?", "Evet", "Hayır"))
                    {
                        attachmentsCompleted = false;
                        attachmentsLoadingPanel.IsVisible = true;
                        animateLoading("attachments");

                        // The page is passed, as an IImageRefreshor, to the upload; the loading
                        // panel is not hidden here.
                        await Xamarin.Forms.DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(model.FileBytes, selectedFileName, false, false, this);
                    }
                }
            }
        }
        private async void OnDeleteTask(object sender, EventArgs e)
        {
            // Only the assigner, matched by phone number, may delete; others just get an alert.
            if(_loadedTask.Assigner == Constants.USERPHONENUMBER)
            {
                if (await DisplayAlert("", "Görev silinecek devam edilsin mi?", "Evet", "Hayır"))
                {
                    if (await new TaskController().RemoveTaskForAll(this._loadedTask))
                    {
                        await DisplayAlert("", "Görev başarıyla silindi!", "Tamam");
                        // The index page, if one was given, reloads before this page is popped.
                        _indexReference?.refresh();
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("Hata", "Beklenmeyen bir hata oluştu! Daha sonra tekrar deneyin", "Tamam");
                    }
                }
            }
            else
            {
                await DisplayAlert("Hata", "Bu görevi silmek için yetkiniz yok!", "Tamam");
            }
        }
        #endregion
    }
}
