/*
 * Shows one task on four tabs: details, followers, attachments and comments. The static _taskID
 * and _tab must be set before the page is created. The constructor stores itself in
 * _classReference, styles the tab bar, loads the task, starts a sync for _taskID, wires the
 * handlers and then picks the opening tab from _tab. Each button handler puts the loaded task in
 * the target view's static field and pushes that view with this page as its refresh target.
 * refresh and ImageUploadedRefresh then reload the task.
 */
using System;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
    {
        /// <summary>
        /// The constructor, the sync call and OnAppearing all read this, so it has to be set before
        /// the page is constructed.
        /// </summary>
        public static Guid _taskID;
        /// <summary>
        /// Each new instance overwrites this in its constructor, so it points to the page created
        /// most recently.
        /// </summary>
        public static IRefreshable _classReference;
        /// <summary>
        /// setActiveTab reads this once; any value it doesn't list leaves the default tab selected.
        /// </summary>
        public static string _tab;

        private IRefreshable _indexReference;
        /// <summary>
        /// The button handlers pass this to sub-views as it stands when the button is clicked.
        /// </summary>
        private HappyMessengerLibrary.Models.TasksModel _loadedTask;
        string selectedFileName;

        private bool detailCompleted;
        private bool followersCompleted;
        private bool attachmentsCompleted;
        private bool commentsCompleted;

        private bool isFollowerSaving;

        private bool isCompleteSaving;

        /// <summary>
        /// InitializeComponent has to run before the icon, event and tab steps, because they use
        /// the named pages and controls it creates.
        /// </summary>
        public TaskDetailView(IRefreshable indexReference)
        {
            _classReference = this;

            _indexReference = indexReference;

            InitializeComponent();

            // The tab icons are assigned only on iOS; other platforms keep whatever the markup
            // defines.
            if (Device.RuntimePlatform == Device.iOS)
            {
                detailPage.Icon = "tasks.png";
                followersPage.Icon = "followers.png";
                attachmentsPage.Icon = "attachments.png";
                commentsPage.Icon = "chats.png";
            }

            BarBackgroundColor = Color.FromHex("#f3562d");
            BarTextColor = Color.White;

            loadTask();
            // Hands this page to the sync as its IRefreshable, so the sync can trigger a reload
            // through refresh.
            new HappyMessengerLibrary.Controllers.TaskController().syncTask(_taskID, this);

            bindEvents();

            // Runs last, so the tab chosen by _tab overrides the default selection.
            setActiveTab();
        }

        void bindEvents()
        {
            completeTaskBtn.Clicked += CompleteTaskBtn_Clicked;
            assignTaskBtn.Clicked += AssignTaskBtn_Clicked;
            FollowersListView.ItemTapped += FollowersListView_ItemTapped;
            addFollower.Clicked += AddFollower_Clicked;
            addAttachment.Clicked += AddAttachmentsBtn_Clicked;
            addComment.Clicked += AddComment_Clicked;
            deleteTaskBtn.Clicked += OnDeleteTask;
            AttachmentsListView.ItemTapped += AttachmentsListView_ItemTapped;
        }

        protected override void OnAppearing()
        {
            // App.currentKey holds this task's ID as a string only while the page is on screen,
            // and OnDisappearing sets it back to null.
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
            await onCompletedTask();
        }

        void AssignTaskBtn_Clicked(object sender, EventArgs e)
        {
            TaskAssignView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new TaskAssignView(this));
        }

        void AddFollower_Clicked(object sender, EventArgs e)
        {
            TaskAddFollowerView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new TaskAddFollowerView(this));
        }

        void AddComment_Clicked(object sender, EventArgs e)
        {
            AddTaskCommentView._taskReference = _loadedTask;
            this.Navigation.PushAsync(new AddTaskCommentView(this));
        }

        void AttachmentsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Strips the "Uri:" prefix and the "_thumb" marker to get the full-size file. For
            // example, "Uri:photo_thumb.jpg" becomes "photo.jpg".
            AttachmentViewerView._imageFile = ((HappyMessengerLibrary.Models.ListModel)e.Item).Image.Replace("Uri:", "").Replace("_thumb", "");
            AttachmentViewerView.isProfile = false;
            this.Navigation.PushAsync(new AttachmentViewerView());
        }

        async void loadTask()
        {
            LoadTask();
        }

        /// <summary>
        /// After an upload, AddAttachment runs before the task is reloaded.
        /// </summary>
        public async void ImageUploadedRefresh()
        {
            AddAttachment();

            loadTask();
        }

        public void refresh()
        {
            loadTask();
        }

        void setActiveTab()
        {
            // The checks are separate ifs, but the values are all different, so no more than one
            // branch sets CurrentPage.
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

        /// <summary>
        /// Shows the loading panel for the named tab and sets that tab's completed flag. An
        /// unrecognised name changes nothing.
        /// </summary>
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
