using System;
using System.Collections.Generic;
using System.Data;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;
using HappyMessenger.Helpers;
using HappyMessengerLibrary.Interfaces;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
    {
        public static Guid _taskID;
        public static IRefreshable _classReference;
        public static string _tab;

        private IRefreshable _indexReference;
        private HappyMessengerLibrary.Models.TasksModel _loadedTask;
        string selectedFileName;

        private bool detailCompleted;
        private bool followersCompleted;
        private bool attachmentsCompleted;
        private bool commentsCompleted;

        private bool isFollowerSaving;

        private bool isCompleteSaving;

        public TaskDetailView(IRefreshable indexReference)
        {
            _classReference = this;

            _indexReference = indexReference;

            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                detailPage.Icon = "tasks.png";
                followersPage.Icon = "followers.png";
                attachmentsPage.Icon = "attachments.png";
                commentsPage.Icon = "chats.png";
            }

            BarBackgroundColor = Color.FromHex("#f3562d");
            BarTextColor = Color.White;

            loadTask();

            bindEvents();

            setActiveTab();
        }

        void bindEvents()
        {
            completeTaskBtn.Clicked += CompleteTaskBtn_Clicked;
            assignTaskBtn.Clicked += AssignTaskBtn_Clicked;
            FollowersListView.ItemTapped += FollowersListView_ItemTapped;
            addFollower.Clicked += AddFollower_Clicked;
            addAttachment.Clicked += AddAttachment_Clicked;
            addComment.Clicked += AddComment_Clicked;
            deleteTaskBtn.Clicked += DeleteTaskBtn_Clicked;
            AttachmentsListView.ItemTapped += AttachmentsListView_ItemTapped;
        }

        protected override void OnAppearing()
        {
            App.currentKey = _taskID.ToString();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            App.currentKey = null;
            base.OnDisappearing();
        }

        async void CompleteTaskBtn_Clicked(object sender, EventArgs e)
        {
            if (App.IsOfflineMode)
            {
                return;
            }

            if (!isCompleteSaving)
            {
                isCompleteSaving = true;
                completeTaskBtn.IsEnabled = false;
            }
            else
                return;
            
            var result = await App.tasksManager.CreateTaskCompleteAsync(_loadedTask.Id);

            if (!result)
            {
                await DisplayAlert("Error", "Something went wrong. Please check your connection", "Close");
            }
            else
            {
                completeTaskBtn.IsEnabled = false;
                loadTask();
            }

            isCompleteSaving = false;
            completeTaskBtn.IsEnabled = true;
        }

        void AssignTaskBtn_Clicked(object sender, EventArgs e)
        {
            TaskAssignView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new TaskAssignView(this));
        }

        async void FollowersListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (App.IsOfflineMode)
            {
                return;
            }

            if (!((HappyMessengerLibrary.Models.TaskFollowerModel)e.Item).Assigned)
            {
                var action = await this.DisplayActionSheet("What would you like to do?", "Cancel", null, "Mark as Assigned");
                if (action == "Mark as Assigned")
                {
                    if (!isFollowerSaving)
                    {
                        isFollowerSaving = true;
                    }
                    else
                        return;

                    var result = await App.tasksManager.ChangeAssignedTaskAsync((HappyMessengerLibrary.Models.TaskFollowerModel)e.Item);
                    if (!result)
                    {
                        await DisplayAlert("Error", "Something went wrong. Please check your connection", "Close");
                    }
                    else
                    {
                        loadTask();
                    }

                    isFollowerSaving = false;

                }
            }
            else
            {
                await DisplayAlert("Assigned", "User is already assigned", "Close");
            }
        }

        void AddFollower_Clicked(object sender, EventArgs e)
        {
            TaskAddFollowerView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new TaskAddFollowerView(this));
        }

        async void AddAttachment_Clicked(object sender, EventArgs e)
        {
            if (App.IsOfflineMode)
            {
                return;
            }

            var file = await PickAndShowFile();

            if (!file)
            {
                return;
            }

            App.HMUser.Image = selectedFileName;
            
            var action = await HappyMessengerLibrary.Helpers.ImageUploader.UploadImage(selectedFileName, _classReference, Constants.TASKATTACHMENTSDIR);

            loadTask();
        }

        void AddComment_Clicked(object sender, EventArgs e)
        {
            AddTaskCommentView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new AddTaskCommentView(this));
        }

        async void DeleteTaskBtn_Clicked(object sender, EventArgs e)
        {
            if (App.IsDemoMode)
            {
                App.ShowOfflineMessage();
                return;
            }

            if (App.IsOfflineMode)
            {
                return;
            }


            var action = await this.DisplayActionSheet("Delete", "Cancel", null, "Confirm");
            if (action == "Confirm")
            {
                var result = await App.tasksManager.DeleteTaskAsync(_loadedTask);
                if (!result)
                {
                    await DisplayAlert("Error", "Something went wrong. Please check your connection", "Close");
                }
                else
                {
                    _indexReference.refresh();
                    await this.Navigation.PopAsync();
                }
            }
        }

        void AttachmentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            AttachmentViewerView._imageFile = ((HappyMessengerLibrary.Models.ListModel)e.Item).Image.Replace("Uri:", "").Replace("_thumb", "");
            AttachmentViewerView.isProfile = false;
            this.Navigation.PushAsync(new AttachmentViewerView());
        }

        async void loadTask()
        {
            ToolbarItems.Clear();

            if (detailCompleted || App.tasksManager.DetailResultAvailable(_taskID))
            {
                DataTable clickedTask = new DataTable();
                if (App.IsOfflineMode)
                {
                    clickedTask = App.tasksManager.GetLocalTask(_taskID);
                }
                else
                {
                    clickedTask = await App.tasksManager.getTaskDetailAsync(_taskID, false);
                }

                if (clickedTask != null)
                {
                    DateTime startDateFormated = Convert.ToDateTime(clickedTask.Rows[0]["StartDate"].ToString());
                    DateTime endDateFormated = Convert.ToDateTime(clickedTask.Rows[0]["EndDate"].ToString());
                    DateTime nowFormated = DateTime.Now;

                    title.Text = clickedTask.Rows[0]["Title"].ToString();
                    startDate.Text = startDateFormated.ToString();
                    endDate.Text = endDateFormated.ToString();

                    if (nowFormated < startDateFormated)
                    {
                        remainig.Text = "Starts " + startDateFormated.ToRelativeDateString();
                    }
                    else
                    {
                        remainig.Text = endDateFormated.ToRelativeDateString();
                    }

                    assigner.Text = clickedTask.Rows[0]["Assigner"].ToString();
                    assigned.Text = clickedTask.Rows[0]["Assigned"].ToString();
                    description.Text = clickedTask.Rows[0]["Description"].ToString().Replace(((char)10).ToString(), " ").Replace(((char)13).ToString(), "").Trim();

                    _loadedTask = new HappyMessengerLibrary.Models.TasksModel();

                    _loadedTask.Id = _taskID;
                    _loadedTask.Title = title.Text.ToString();
                    _loadedTask.StartDate = startDateFormated;
                    _loadedTask.EndDate = endDateFormated;
                    _loadedTask.AssignedId = Guid.Parse(clickedTask.Rows[0]["AssignedId"].ToString());
                    _loadedTask.AssignerId = Guid.Parse(clickedTask.Rows[0]["AssignerId"].ToString());
                    _loadedTask.Description = description.Text.ToString();

                    if (clickedTask.Rows[0]["Progress"].ToString() == "0")
                    {
                        completeTaskBtn.IsEnabled = true;
                    }
                    else
                    {
                        completeTaskBtn.IsEnabled = false;
                    }

                    detailLoadingPanel.IsVisible = false;

                    ToolbarItems.Add(assignTaskBtn);
                    if (_loadedTask.AssignerId == App.HMUser.UserId)
                    {
                        ToolbarItems.Add(completeTaskBtn);
                        ToolbarItems.Add(deleteTaskBtn);
                    }

                }
            }

            if (followersCompleted || App.tasksManager.ResultAvailable(_taskID))
            {
                DataTable followers = new DataTable();
                if (App.IsOfflineMode)
                {
                    followers = App.tasksManager.GetLocalTaskFollowers(_taskID);
                }
                else
                {
                    followers = await App.tasksManager.getTaskFollowersAsync(_taskID, false);
                }

                if (followers != null)
                {
                    List<HappyMessengerLibrary.Models.TaskFollowerModel> theFollowers = new List<HappyMessengerLibrary.Models.TaskFollowerModel>();

                    foreach (DataRow row in followers.Rows)
                    {
                        HappyMessengerLibrary.Models.TaskFollowerModel follower = new HappyMessengerLibrary.Models.TaskFollowerModel();
                        follower.Id = Guid.Parse(row["Id"].ToString());
                        follower.TaskId = Guid.Parse(row["TaskId"].ToString());
                        follower.UserId = Guid.Parse(row["UserId"].ToString());

                        follower.UserName = row["Name"].ToString();
                        follower.SmallImage = row["SmallImage"].ToString();
                        follower.Assigned = Boolean.Parse(row["Assigned"].ToString());

                        theFollowers.Add(follower);
                    }
                    FollowersListView.ItemsSource = theFollowers;
                    followersLoadingPanel.IsVisible = false;
                }
            }

            if (attachmentsCompleted || App.tasksManager.ResultAvailable(_taskID))
            {
                DataTable attachments = new DataTable();
                if (App.IsOfflineMode)
                {
                    attachments = App.tasksManager.GetLocalTaskAttachment(_taskID);
                }
                else
                {
                    attachments = await App.tasksManager.gettaskAttachmentsAsync(_taskID, false);
                }
                
                if (attachments != null)
                {
                    List<HappyMessengerLibrary.Models.ListModel> theAttachments = new List<HappyMessengerLibrary.Models.ListModel>();

                    foreach (DataRow row in attachments.Rows)
                    {
                        HappyMessengerLibrary.Models.ListModel attachment = new HappyMessengerLibrary.Models.ListModel();
                        attachment.Id = Guid.Parse(row["Id"].ToString());
                        attachment.Title = row["Title"].ToString();
                        attachment.SubTitle = row["SubTitle"].ToString();
                        attachment.Image = row["Image"].ToString();

                        theAttachments.Add(attachment);
                    }
                    AttachmentsListView.ItemsSource = theAttachments;
                    attachmentsLoadingPanel.IsVisible = false;
                }
            }

            if (commentsCompleted || App.tasksManager.ResultAvailable(_taskID))
            {
                DataTable Comments = new DataTable();

                if (App.IsOfflineMode)
                {
                    Comments = App.tasksManager.GetLocalTaskComments(_taskID);
                }
                else
                {
                    Comments = await App.tasksManager.getTaskCommentDetailAsync(_taskID, false);
                }

                if (Comments != null)
                {
                    List<HappyMessengerLibrary.Models.CommentModel> theComments = new List<HappyMessengerLibrary.Models.CommentModel>();

                    foreach (DataRow row in Comments.Rows)
                    {
                        HappyMessengerLibrary.Models.CommentModel comment = new HappyMessengerLibrary.Models.CommentModel();
                        DateTime postDateFormated = Convert.ToDateTime(row["PostDate"].ToString());

                        comment.Id = Guid.Parse(row["Id"].ToString());
                        comment.TaskId = _taskID;
                        comment.Text = row["Text"].ToString();
                        comment.PostDate = postDateFormated;
                        comment.LastUpdate = Convert.ToDateTime(row["LastUpdate"].ToString());
                        comment.PostUserId = Guid.Parse(row["PostUserId"].ToString());
                        comment.PostUserName = row["PostUserName"].ToString();
                        comment.PostUserProfileImage = row["PostUserProfileImage"].ToString();
                        comment.RelativePostDate = postDateFormated.ToRelativeDateString();

                        theComments.Add(comment);
                    }

                    CommentsListView.ItemsSource = theComments;
                    commentsLoadingPanel.IsVisible = false;
                }
            }
        }

        public async void ImageUploadedRefresh()
        {
            var task = Models.InstantTaskAttachment.UploadImage(App.HMUser.Image + "images.jpg");
            bool result = await task;

            var task2 = Models.InstantTaskAttachment.UploadImage(App.HMUser.Image + "images_thumb.jpg");
            bool result2 = await task2;

            App.HMUser.Image = null;

            loadTask();
        }

        public void refresh()
        {
            loadTask();
        }

        void setActiveTab()
        {
            if (_tab == "add" || _tab == "changeassigned" || _tab == "addfollower" || _tab == "complete")
            {
                CurrentPage = detailPage;
            }

            if (_tab == "addattachment")
            {
                CurrentPage = attachmentsPage;
            }

            if (_tab == "addcomment")
            {
                CurrentPage = commentsPage;
            }
        }

        async void animateLoading(string activeTab)
        {
            if (activeTab == "detail")
            {
                detailLoadingPanel.IsVisible = true;
                detailCompleted = true;
            }

            if (activeTab == "followers")
            {
                followersLoadingPanel.IsVisible = true;
                followersCompleted = true;
            }

            if (activeTab == "attachments")
            {
                attachmentsLoadingPanel.IsVisible = true;
                attachmentsCompleted = true;
            }

            if (activeTab == "comments")
            {
                commentsLoadingPanel.IsVisible = true;
                commentsCompleted = true;
            }
        }
    }
}
