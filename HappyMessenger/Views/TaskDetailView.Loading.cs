/*
 * Loads one task by _taskID, fills the detail labels and the followers, attachments and comments
 * lists, and clears the detail loading panel when done. LoadTask stores the task in _loadedTask,
 * and AddAttachment later reads it, so AddAttachment depends on a successful load and a set
 * selectedFileName. Completion flags are shared with tabChanged, which pulses the active tab's
 * loading panel until that tab's flag turns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Utils;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
    {
        public async void LoadTask()
        {
            // A null result means the task could not be fetched; the page then shows an alert,
            // removes itself and returns before any field or flag is set.
            TasksModel loadedTask = await new TaskController().GetTask(_taskID);
            ContactsController contacts = new ContactsController();
            if (loadedTask == null)
            {
                await Task.Delay(100);
                await DisplayAlert("Hata", "Görev bilgileri alınamadı! Görev silinmiş olabilir", "Tamam");
                await Task.Delay(100);
                Navigation.RemovePage(this);
                return;
            }
            // Kept so AddAttachment can append to this same object and send it back whole.
            _loadedTask = loadedTask;

            title.Text = loadedTask.Title;
            startDate.Text = loadedTask.StartDate.ToString("dd MMM yyyy HH:mm");
            endDate.Text = loadedTask.EndDate.ToString("dd MMM yyyy HH:mm");
            // Util computes the remaining-time text from both dates and the completion state.
            remainig.Text = await Util.GetDueString(loadedTask.StartDate, loadedTask.EndDate, loadedTask.IsCompleted);
            // The current user's own number shows their own display name; other numbers go through
            // the contacts lookup, with the raw number passed as the fallback.
            assigner.Text = loadedTask.Assigner == Constants.USERPHONENUMBER ? Constants.USERDISPLAYNAME : contacts.getDisplayName(loadedTask.Assigner, Constants.ISNOTGROUP, loadedTask.Assigner);
            assigned.Text = loadedTask.Assigned == Constants.USERPHONENUMBER ? Constants.USERDISPLAYNAME : contacts.getDisplayName(loadedTask.Assigned, Constants.ISNOTGROUP, loadedTask.Assigned);
            description.Text = loadedTask.Description;
            Title = loadedTask.Title;

            // The button acts as a toggle, so a completed task offers undo and an open one offers
            // complete.
            if (loadedTask.IsCompleted) { completeTaskBtn.Icon = "undo.png"; } else { completeTaskBtn.Icon = "completed.png"; };

            // When the lookup resolves to the user's own display name, the phone number is
            // appended in parentheses to tell entries apart, e.g. "Me" becomes "Me (number)".
            FollowersListView.ItemsSource = loadedTask.Followers.Select(x => new ListModel
            {
                Title = contacts.getDisplayName(x.PhoneNumber, Constants.ISNOTGROUP, x.DisplayName) == Constants.USERDISPLAYNAME ? Constants.USERDISPLAYNAME + " (" + x.PhoneNumber + ")" : contacts.getDisplayName(x.PhoneNumber, Constants.ISNOTGROUP, x.DisplayName),
                PhoneNumber = x.PhoneNumber,
                Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.PhoneNumber),
            });
            // The thumbnail URL is the attachment base URI plus the file name plus
            // "_thumb.jpg?alt=media", and entries are sorted newest first by AddedDate; a null
            // list leaves the view unchanged.
            if(loadedTask.Attachments != null) { AttachmentsListView.ItemsSource = loadedTask.Attachments.Select(x => new ListModel
            {
                Title = x.AddedBy == Constants.USERPHONENUMBER ? Constants.USERDISPLAYNAME + " (" + x.AddedBy + ")" : contacts.getDisplayName(x.AddedBy, Constants.ISNOTGROUP, x.AddedBy),
                Summary = x.FileName,
                Image = Constants.TASKATTACHMENTURI + x.FileName + "_thumb.jpg?alt=media",
                OrderDate = x.AddedDate,
            }).OrderByDescending(x => x.OrderDate); }

            if(loadedTask.Comments != null)
            {
                CommentsListView.ItemsSource = loadedTask.Comments.Select(x => new ListModel
                {
                    Title = x.AddedBy == Constants.USERPHONENUMBER ? Constants.USERDISPLAYNAME + " (" + x.AddedBy + ")" : contacts.getDisplayName(x.AddedBy, Constants.ISNOTGROUP, x.AddedBy),
                    Summary = x.Comment,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.AddedBy),
                    OrderDate = x.AddedDate
                }).OrderByDescending(x => x.OrderDate);
            }
            // Setting this ends the detail-tab pulse loop in tabChanged.
            detailCompleted = true;
            detailLoadingPanel.IsVisible = false;
        }

        public async void AddAttachment()
        {
            // The list is created on first use when the loaded task had no attachments.
            if (_loadedTask.Attachments == null)
            {
                _loadedTask.Attachments = new List<TaskAttachmentsModel>();
            }
            _loadedTask.Attachments.Add(new TaskAttachmentsModel
            {
                AddedBy = Constants.USERPHONENUMBER,
                AddedDate = DateTime.Now,
                FileName = selectedFileName
            });
            // The whole task is sent again, tagged with the "addattachment" action.
            await new TaskController().AddTask(_loadedTask, "addattachment");
            // Clearing the attachments flag and panel before refresh ends that tab's pulse loop.
            attachmentsCompleted = true;
            attachmentsLoadingPanel.IsVisible = false;
            refresh();
        }

        public async void tabChanged(string activeTab)
        {
            if (activeTab == "detail")
            {
                // Each pass fades the panel out over 600 ms, then snaps it back to fully visible,
                // repeating until the flag is true; any animation exception ends the loop.
                while (detailCompleted == false)
                {
                    try
                    {
                        await detailLoadingPanel.FadeTo(0, 600);
                        await detailLoadingPanel.FadeTo(1, 0);
                    }
                    catch { break; }
                }
            }

            if (activeTab == "followers")
            {
                // Same pulse as the detail tab, keyed to followersCompleted.
                while (followersCompleted == false)
                {
                    try
                    {
                        await followersLoadingPanel.FadeTo(0, 600);
                        await followersLoadingPanel.FadeTo(1, 0);
                    }
                    catch { break; }
                }
            }

            if (activeTab == "attachments")
            {
                // Same pulse, keyed to attachmentsCompleted, which AddAttachment sets.
                while (attachmentsCompleted == false)
                {
                    try
                    {
                        await attachmentsLoadingPanel.FadeTo(0, 600);
                        await attachmentsLoadingPanel.FadeTo(1, 0);
                    }
                    catch { break; }
                }
            }

            if (activeTab == "comments")
            {
                // Same pulse, keyed to commentsCompleted.
                while (commentsCompleted == false)
                {
                    try
                    {
                        await commentsLoadingPanel.FadeTo(0, 600);
                        await commentsLoadingPanel.FadeTo(1, 0);
                    }
                    catch { break; }
                }
            }
        }
    }
}
