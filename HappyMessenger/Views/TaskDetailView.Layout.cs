/*
 * Builds a four-tab task page entirely in code: a details grid, then followers, attachments and
 * comments lists. Each tab gets its own hidden loading panel placed above its content and its own
 * toolbar items. Each list's DataTemplate loads rows through a row-builder object that is handed
 * this page plus the template, list, container and tab page. The fields keep the created controls
 * so other code can fill and toggle them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskDetailView : TabbedPage, IRefreshable, IImageRefreshor
	{
		/// <summary>
		/// Shared by every loading panel and by the followers list header.
		/// </summary>
		private static readonly Color PanelColor = Color.FromRgb(243, 86, 45);

		private ContentPage detailPage;
		private ToolbarItem completeTaskBtn;
		private ToolbarItem assignTaskBtn;
		private ToolbarItem deleteTaskBtn;
		private StackLayout detailLoadingPanel;
		private Label title;
		private Label startDate;
		private Label endDate;
		private Label remainig;
		private Label assigner;
		private Label assigned;
		private Label description;
		private ContentPage followersPage;
		private ToolbarItem addFollower;
		private StackLayout followersLoadingPanel;
		private ListView FollowersListView;
		private ContentPage attachmentsPage;
		private ToolbarItem addAttachment;
		private StackLayout attachmentsLoadingPanel;
		private ListView AttachmentsListView;
		private ContentPage commentsPage;
		private ToolbarItem addComment;
		private StackLayout commentsLoadingPanel;
		private ListView CommentsListView;

        public TaskDetailView()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// The detail grid has two columns (auto-width captions, star-width values). Row 0 holds
		/// the title across both columns, rows 1–5 hold caption/value pairs at a fixed 30 units,
		/// and row 6 holds the description caption. The description text sits in the final
		/// auto-height row 7, spanning both columns, so long text can grow.
		/// </summary>
		private void InitializeComponent()
		{
			string fontFamily = GetFontFamily();

			// Task details tab
			completeTaskBtn = CreateTaskToolbarItem("completed.png", "Tamamla");
			assignTaskBtn = CreateTaskToolbarItem("assign.png", "Görevlendir");
			deleteTaskBtn = CreateTaskToolbarItem("delete.png", "Sil");

			detailLoadingPanel = CreateLoadingPanel(fontFamily);

			var detailGrid = new Grid();
			detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			for (int i = 0; i < 6; i++)
			{
				detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
			}
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			title = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontFamily = fontFamily
			};
			AddToGrid(detailGrid, title, 0, 0, 2);

			startDate = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Başlangıç", fontFamily), 0, 1, 1);
			AddToGrid(detailGrid, startDate, 1, 1, 1);

			endDate = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Bitiş", fontFamily), 0, 2, 1);
			AddToGrid(detailGrid, endDate, 1, 2, 1);

			remainig = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Kalan Süre", fontFamily), 0, 3, 1);
			AddToGrid(detailGrid, remainig, 1, 3, 1);

			assigner = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Görevlendiren", fontFamily), 0, 4, 1);
			AddToGrid(detailGrid, assigner, 1, 4, 1);

			assigned = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Görevli", fontFamily), 0, 5, 1);
			AddToGrid(detailGrid, assigned, 1, 5, 1);

			description = CreateDetailLabel(null, fontFamily);
			AddToGrid(detailGrid, CreateDetailLabel("Açıklama", fontFamily), 0, 6, 2);
			AddToGrid(detailGrid, description, 0, 7, 2);

			var detailContent = new StackLayout { Padding = new Thickness(20) };
			detailContent.Children.Add(detailLoadingPanel);
			detailContent.Children.Add(detailGrid);

			detailPage = new ContentPage
			{
				Title = "Görev",
				Content = new ScrollView
				{
					Orientation = ScrollOrientation.Vertical,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Content = detailContent
				}
			};
			detailPage.ToolbarItems.Add(completeTaskBtn);
			detailPage.ToolbarItems.Add(assignTaskBtn);
			detailPage.ToolbarItems.Add(deleteTaskBtn);
			Children.Add(detailPage);

			// Followers tab
			addFollower = CreateAddToolbarItem("Follower", "Takipçi Ekle");
			followersLoadingPanel = CreateLoadingPanel(fontFamily);
			FollowersListView = CreateListView();

			var followersHint = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = "Silmek istediğiniz takipçinin üstüne dokunun",
				TextColor = Color.White,
				FontAttributes = FontAttributes.Bold,
				FontSize = 12
			};
			followersHint.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
			followersHint.FontFamily = fontFamily;

			var followersHeader = new Grid { BackgroundColor = PanelColor };
			followersHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			followersHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			AddToGrid(followersHeader, followersHint, 0, 0, 1);
			FollowersListView.Header = followersHeader;

			var followersContent = new StackLayout();
			followersContent.Children.Add(followersLoadingPanel);
			followersContent.Children.Add(FollowersListView);

			followersPage = new ContentPage { Title = "Takipçiler", Content = followersContent };
			followersPage.ToolbarItems.Add(addFollower);

			var followerTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)followerTemplate).LoadTemplate = new FollowerRowBuilder
			{
				root = this,
				parentValues = new object[] { followerTemplate, FollowersListView, followersContent, followersPage, this }
			}.LoadDataTemplate;
			FollowersListView.ItemTemplate = followerTemplate;
			Children.Add(followersPage);

			// Attachments tab
			addAttachment = CreateAddToolbarItem("AddAttachment", "Ekle");
			attachmentsLoadingPanel = CreateLoadingPanel(fontFamily);
			AttachmentsListView = CreateListView();

			var attachmentsContent = new StackLayout();
			attachmentsContent.Children.Add(attachmentsLoadingPanel);
			attachmentsContent.Children.Add(AttachmentsListView);

			attachmentsPage = new ContentPage { Title = "Ekler", Content = attachmentsContent };
			attachmentsPage.ToolbarItems.Add(addAttachment);

			var attachmentTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)attachmentTemplate).LoadTemplate = new AttachmentRowBuilder
			{
				root = this,
				parentValues = new object[] { attachmentTemplate, AttachmentsListView, attachmentsContent, attachmentsPage, this }
			}.LoadDataTemplate;
			AttachmentsListView.ItemTemplate = attachmentTemplate;
			Children.Add(attachmentsPage);

			// Comments tab
			addComment = CreateAddToolbarItem("AddComment", "Yorum Ekle");
			commentsLoadingPanel = CreateLoadingPanel(fontFamily);
			CommentsListView = CreateListView();

			var commentsContent = new StackLayout();
			commentsContent.Children.Add(commentsLoadingPanel);
			commentsContent.Children.Add(CommentsListView);

			commentsPage = new ContentPage { Title = "Yorumlar", Content = commentsContent };
			commentsPage.ToolbarItems.Add(addComment);

			var commentTemplate = new DataTemplate();
			((Xamarin.Forms.Internals.IDataTemplate)commentTemplate).LoadTemplate = new CommentRowBuilder
			{
				root = this,
				parentValues = new object[] { commentTemplate, CommentsListView, commentsContent, commentsPage, this }
			}.LoadDataTemplate;
			CommentsListView.ItemTemplate = commentTemplate;
			Children.Add(commentsPage);
		}

		/// <summary>
		/// Android needs the bundled font file name plus the family after '#', while iOS takes the
		/// family name alone. Any other platform gets null, which leaves the label on its default
		/// font.
		/// </summary>
		private static string GetFontFamily()
		{
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					return "segoeprb.ttf#Segoe Print";
				case Device.iOS:
					return "Segoe Print";
				default:
					return null;
			}
		}

		private static ToolbarItem CreateTaskToolbarItem(string icon, string text)
		{
			return new ToolbarItem
			{
				Icon = icon,
				Text = text,
				Priority = 1,
				Order = ToolbarItemOrder.Primary
			};
		}

		private static ToolbarItem CreateAddToolbarItem(string name, string text)
		{
			return new ToolbarItem
			{
				Name = name,
				Order = ToolbarItemOrder.Primary,
				Icon = "add.png",
				Text = text
			};
		}

		/// <summary>
		/// The panel starts hidden, so a tab shows it only when something sets IsVisible to true.
		/// </summary>
		private static StackLayout CreateLoadingPanel(string fontFamily)
		{
			var panel = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(10),
				BackgroundColor = PanelColor,
				Scale = 1,
				Opacity = 1,
				IsVisible = false
			};
			panel.Children.Add(new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = "Lütfen bekleyin...",
				FontFamily = fontFamily
			});
			return panel;
		}

		private static Label CreateDetailLabel(string text, string fontFamily)
		{
			return new Label
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Margin = new Thickness(5),
				FontFamily = fontFamily
			};
		}

		private static void AddToGrid(Grid grid, View view, int column, int row, int columnSpan)
		{
			Grid.SetColumn(view, column);
			Grid.SetRow(view, row);
			// A column span of 1 is the grid default, so it is only set when wider.
			if (columnSpan > 1)
			{
				Grid.SetColumnSpan(view, columnSpan);
			}
			grid.Children.Add(view);
		}

		/// <summary>
		/// HasUnevenRows lets each templated row size to its own content.
		/// </summary>
		private static ListView CreateListView()
		{
			return new ListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
				HasUnevenRows = true,
				BackgroundColor = Color.White
			};
		}
	}
}
