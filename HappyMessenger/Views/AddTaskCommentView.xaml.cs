/*
 * Lets the user add a comment to a task held in the static _taskReference and save it through
 * TaskController. A click on the save button runs saveComment, which shows a pulsing loading panel
 * and appends a new comment to the task. It then sends the whole task with the "addcomment"
 * operation. On success it alerts the user, refreshes the IRefreshable passed to the constructor
 * and leaves the page. On failure it takes the comment back out and shows an error.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Base;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTaskCommentView : ContentPage
    {
        /// <summary>
        /// Static, so every instance shares it; it must be set before saving, since saveComment
        /// reads it directly.
        /// </summary>
        public static TasksModel _taskReference;         
        /// <summary>
        /// Its refresh() is called after a successful save so the calling page can reload.
        /// </summary>
        IRefreshable _classReference;
        bool loadingCompleted;
        /// <summary>
        /// Ignores further clicks while a save is pending, so one tap adds only one comment.
        /// </summary>
        bool isSaving;
        public AddTaskCommentView(IRefreshable classReference)
        {
            this._classReference = classReference;
            InitializeComponent();
            bindEvents();
        }

        private void bindEvents()
        {
            saveCommentBtn.Clicked += SaveCommentBtn_Clicked;
        }

        private void SaveCommentBtn_Clicked(object sender, EventArgs e)
        {
            saveComment();
        }

        async void saveComment()
        {
            try
            {
                if (!isSaving)
                {
                    isSaving = true;
                    loadingCompleted = false;
                    loadingPanel.IsVisible = true;
                    animateLoading();

                    // A task with no comments gets an empty list here so the Add below has a list
                    // to add to.
                    if (AddTaskCommentView._taskReference.Comments == null)
                        AddTaskCommentView._taskReference.Comments = new List<TaskCommentsModel>();

                    var comment = new TaskCommentsModel() { AddedBy = Constants.USERPHONENUMBER, AddedDate = DateTime.Now,Comment = this.Comment.Text};
                    AddTaskCommentView._taskReference.Comments.Add(comment);

                    var resultForAddingComment = await new TaskController().AddTask(AddTaskCommentView._taskReference, "addcomment");

                    if (resultForAddingComment)
                    {
                        isSaving = false;
                        // The alert is awaited, so the refresh and page removal wait until the
                        // user closes it.
                        await DisplayAlert("", "Yorumunuz başarıyla eklendi", "Tamam");
                        loadingCompleted = true;
                        loadingPanel.IsVisible = false;
                        _classReference.refresh();
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        // Removing the same comment object restores the list, so a retry does not
                        // add a duplicate.
                        AddTaskCommentView._taskReference.Comments.Remove(comment);
                        isSaving = false;
                        loadingCompleted = true;
                        loadingPanel.IsVisible = false;
                        await DisplayAlert("Hata", "Beklenmeyen bir hata oluştu! Lütfen daha sonra tekrar deneyin.", "Tamam");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        async void animateLoading()
        {
            // Each pass fades out over 600 ms and then snaps back to opaque. The flag is read only
            // between passes, so one pass may still run after it is set.
            while (!loadingCompleted)
            {
                try
                {
                    await loadingPanel.FadeTo(0, 600);
                    await loadingPanel.FadeTo(1, 0);
                }
                catch
                {
                    // Any animation exception ends the loop.
                    break;
                }
            }
        }
    }
}
