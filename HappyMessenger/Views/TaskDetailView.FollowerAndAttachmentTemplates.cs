/*
 * Builds, in code, the list cells for the task detail page's follower and attachment lists. Both
 * builders produce the same layout: a 60-unit circular image beside a title and a smaller summary
 * line. They differ only in the property the summary binds to. Bindings resolve by property name
 * against each row's binding context.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace HappyMessenger.Views
{
	public partial class TaskDetailView
	{
		// Followers row: photo, name, phone number.
		private sealed class FollowerRowBuilder
		{
			internal object[] parentValues;
			internal TaskDetailView root;

			internal object LoadDataTemplate()
			{
				return CreateRow("PhoneNumber");
			}
		}

		// Attachments row: thumbnail, who added it, file name.
		private sealed class AttachmentRowBuilder
		{
			internal object[] parentValues;
			internal TaskDetailView root;

			internal object LoadDataTemplate()
			{
				return CreateRow("Summary");
			}
		}

		/// <summary>
		/// summaryPath is the binding path for the second label. On every row the image binds to
		/// Image and the name label to Title, as ListModel provides.
		/// </summary>
		private static ViewCell CreateRow(string summaryPath)
		{
			string fontFamily = GetFontFamily();
			var image = new CircleImage { BorderColor = Color.FromHex("#CCCCCC"), BorderThickness = 1, WidthRequest = 60, HeightRequest = 60, Aspect = Aspect.AspectFill };
			image.SetBinding(Image.SourceProperty, "Image");
			var name = new Label { TextColor = Color.FromHex("#333333"), FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), FontFamily = fontFamily };
			name.SetBinding(Label.TextProperty, "Title");
			var summary = new Label { FontSize = 10, FontFamily = fontFamily };
			summary.SetBinding(Label.TextProperty, summaryPath);
			var texts = new StackLayout { Padding = new Thickness(10), Children = { name, summary } };

			var grid = new Grid { BackgroundColor = Color.White, Padding = new Thickness(10) };
			// The fixed 60-unit first column matches the image's width request; the text stack
			// takes the remaining width.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			AddToGrid(grid, image, 0, 0, 1);
			AddToGrid(grid, texts, 1, 0, 1);
			return new ViewCell { View = new StackLayout { Padding = new Thickness(5), Children = { grid } } };
		}
	}
}
