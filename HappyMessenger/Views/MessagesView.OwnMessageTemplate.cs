/*
 * Builds the row template for a dynamic messages list, producing one right-aligned, rounded white
 * card per item. Nested grids hold several media views (picture, location, video, audio), the
 * message text, a listen icon, a date and a status icon, all bound by name to properties of the
 * row's item. Bindings on IsImage, IsLocation, IsVideo and IsAudio decide which media view shows.
 * Taps on media and on the listen icon go to handler methods of this partial class, and
 * TagSetter.TagProperty attaches the bound item value to each tapped view.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;
using HappyMessengerLibrary.Interfaces;
using HappyMessenger.CustomControls;

namespace HappyMessenger.Views
{    
    /// <summary>
    /// This is the Messages list view 
    /// </summary>
    public partial class MessagesView : MessagePage, IRefreshable,IImageRefreshor
    {
        /// <summary>
        /// Function to load data template
        /// This is a big piece of code which loads the template for dynamic list view
        /// </summary>
        protected Xamarin.Forms.DataTemplate LoadDataTemplate()        
        {
            // The factory lambda runs once for each cell the list creates, so each row gets its
            // own controls and gesture recognizers, and every binding resolves against that cell's
            // BindingContext, the list item.
            return new Xamarin.Forms.DataTemplate(() =>
            {
                // The outer grid has one auto-width column and two rows, a fixed 30-unit row and
                // an auto row. Because contentGrid spans both rows, every row is at least 30 units
                // tall even when its content is smaller.
                var grid = new Xamarin.Forms.Grid()
                {

                    ColumnDefinitions =
                    {
                       new Xamarin.Forms.ColumnDefinition {Width = GridLength.Auto },

                    },
                    RowDefinitions =
                    {
                        new Xamarin.Forms.RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) },
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto }
                    },
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Transparent
                };
                // Only the cell at column 1, row 1 gets content (contentStack). With zero spacing,
                // the empty auto rows and columns around it collapse to nothing.
                var contentGrid = new Xamarin.Forms.Grid()
                {
                    ColumnDefinitions =
                    {
                        new Xamarin.Forms.ColumnDefinition { Width = GridLength.Auto },
                        new Xamarin.Forms.ColumnDefinition { Width = GridLength.Auto },
                        new Xamarin.Forms.ColumnDefinition { Width = GridLength.Auto },
                    },
                    RowDefinitions =
                    {
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                    },
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.End
                };
                // These attached properties only take effect once contentGrid is added to the
                // outer grid further down. Without the row span of 2, the 30-unit minimum row
                // would not apply to the content.
                Grid.SetColumn(contentGrid, 0);
                Grid.SetRow(contentGrid, 0);
                Grid.SetRowSpan(contentGrid, 2);
                var contentStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(contentStack, 1);
                Grid.SetRow(contentStack, 1);
                // Layout of the message body: row 0 holds the media views, row 1 holds the text
                // (and the video view), and row 2 holds the listen icon in column 0, the date in
                // column 1 and the status in column 3.
                var imageGrid = new Xamarin.Forms.Grid()
                {

                    ColumnDefinitions =
                    {
                       new Xamarin.Forms.ColumnDefinition {Width = GridLength.Auto },
                       new Xamarin.Forms.ColumnDefinition {Width = GridLength.Auto },
                       new Xamarin.Forms.ColumnDefinition {Width = GridLength.Auto },
                       new Xamarin.Forms.ColumnDefinition {Width = GridLength.Auto },

                    },
                    RowDefinitions =
                    {
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                        new Xamarin.Forms.RowDefinition { Height = GridLength.Auto },
                    },
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };
                // Uses FFImageLoading's cached image so that ImageFile sources are loaded through
                // its cache. AspectFill crops the image to fill the fixed 150x150 box.
                var imageViewPicture = new CachedImage();
                imageViewPicture.SetBinding(FFImageLoading.Forms.CachedImage.IsVisibleProperty, new Binding("IsImage"));
                Grid.SetColumn(imageViewPicture, 0);
                Grid.SetRow(imageViewPicture, 0);
                Grid.SetColumnSpan(imageViewPicture, 3);
                imageViewPicture.WidthRequest = 150;
                imageViewPicture.HeightRequest = 150;
                imageViewPicture.Aspect = Aspect.AspectFill;
                imageViewPicture.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("ImageFile"));
                // A separate recognizer is created for each view in each cell; handlers receive
                // the tapped view as the sender.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                imageViewPicture.GestureRecognizers.Add(tapGestureRecognizer);
                imageGrid.Children.Add(imageViewPicture);
                // The location view always shows the same bundled placeholder picture. The actual
                // LocationData is not rendered and is only carried on the view through the
                // TagSetter attached property, so the tap handler can reach it from the sender.
                var imageViewLocation = new Image();
                imageViewLocation.SetBinding(Image.IsVisibleProperty, new Binding("IsLocation"));
                Grid.SetColumn(imageViewLocation, 0);
                Grid.SetRow(imageViewLocation, 0);
                Grid.SetColumnSpan(imageViewLocation, 3);
                imageViewLocation.WidthRequest = 150;
                imageViewLocation.HeightRequest = 150;
                imageViewLocation.Aspect = Aspect.AspectFill;
                imageViewLocation.Source = ImageSource.FromFile("fakelocation.png");
                imageViewLocation.SetBinding(TagSetter.TagProperty, new Binding("LocationData"));
                var tapGestureRecognizerLocation = new TapGestureRecognizer();
                tapGestureRecognizerLocation.Tapped += LocationImage_Tapped;
                imageViewLocation.GestureRecognizers.Add(tapGestureRecognizerLocation);
                imageGrid.Children.Add(imageViewLocation);
                // Unlike the other media views, the video placeholder sits in row 1, the same row
                // and column as the message label. A row with both video and text would overlap
                // them.
                var imageViewVideo = new Image();
                imageViewVideo.SetBinding(Image.IsVisibleProperty, new Binding("IsVideo"));
                Grid.SetColumn(imageViewVideo, 0);
                imageViewVideo.WidthRequest = 150;
                imageViewVideo.HeightRequest = 150;
                Grid.SetRow(imageViewVideo, 1);
                Grid.SetColumnSpan(imageViewVideo, 3);
                imageViewVideo.Aspect = Aspect.AspectFill;
                imageViewVideo.Source = ImageSource.FromFile("fakevideo.png");
                // The VideoFile value rides on the tag in the same way as LocationData, since the
                // view itself only displays a placeholder.
                imageViewVideo.SetBinding(TagSetter.TagProperty, new Binding("VideoFile"));
                var tapGestureRecognizerVideo = new TapGestureRecognizer();
                tapGestureRecognizerVideo.Tapped += VideoImage_Tapped;
                imageViewVideo.GestureRecognizers.Add(tapGestureRecognizerVideo);
                imageGrid.Children.Add(imageViewVideo);
                // The audio placeholder is a 150x50 strip rather than a square. It shares row 0
                // with the picture and location views, so only the IsAudio binding keeps them from
                // overlapping.
                var imageViewAudio = new Image();
                imageViewAudio.SetBinding(Image.IsVisibleProperty, new Binding("IsAudio"));
                Grid.SetColumn(imageViewAudio, 0);
                Grid.SetRow(imageViewAudio, 0);
                Grid.SetColumnSpan(imageViewAudio, 3);
                imageViewAudio.WidthRequest = 150;
                imageViewAudio.HeightRequest = 50;
                imageViewAudio.Aspect = Aspect.AspectFill;
                imageViewAudio.Source = ImageSource.FromFile("fakeaudioblack.png");
                imageViewAudio.SetBinding(TagSetter.TagProperty, new Binding("AudioFile"));
                var tapGestureRecognizerAudio = new TapGestureRecognizer();
                tapGestureRecognizerAudio.Tapped += AudioImage_Tapped;
                imageViewAudio.GestureRecognizers.Add(tapGestureRecognizerAudio);
                imageGrid.Children.Add(imageViewAudio);
                // Spans all four columns of row 1 so the text can be as wide as the media above
                // it.
                var label = new Xamarin.Forms.Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.Label)),
                };
                label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("Message"));
                Grid.SetColumn(label, 0);
                Grid.SetColumnSpan(label, 4);
                Grid.SetRow(label, 1);
                // Android resolves a custom font as "file#family" from the bundled asset, while
                // iOS takes only the family name. Any other platform gets null, which falls back
                // to the default font.
                label.FontFamily = Device.RuntimePlatform == Device.Android ? "segoeprb.ttf#Segoe Print"
                    : Device.RuntimePlatform == Device.iOS ? "Segoe Print" : null;
                imageGrid.Children.Add(label);
                // The right margin of 10 separates the icon from the date label in the next
                // column.
                var listenImage = new Image()
                {
                    Source = ImageSource.FromFile("listenmessageme.png"),
                    Margin = new Thickness(0, 0, 10, 5),
                };
                // Visibility is derived from the Message text through NullCheckConverter rather
                // than from a boolean flag on the item.
                listenImage.SetBinding(Image.IsVisibleProperty,
                    new Binding() { Path = "Message", Converter = new NullCheckConverter() }
                );
                // The message text itself travels as the tag so Listen_Tapped can obtain it from
                // the tapped view.
                listenImage.SetBinding(TagSetter.TagProperty, new Binding("Message"));
                Grid.SetColumn(listenImage, 0);
                Grid.SetRow(listenImage, 2);
                var tapGestureRecognizerListenImage = new TapGestureRecognizer();
                tapGestureRecognizerListenImage.Tapped += Listen_Tapped;
                listenImage.GestureRecognizers.Add(tapGestureRecognizerListenImage);
                imageGrid.Children.Add(listenImage);
                // Grey text (RGB 102,102,102) at micro size keeps the date secondary to the
                // message. MessageDateConverter formats the raw Date value for display.
                var dateLabel = new Xamarin.Forms.Label()
                {
                    TextColor = Color.FromRgb(102, 102, 102),
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Xamarin.Forms.Label)),
                };
                dateLabel.SetBinding(Xamarin.Forms.Label.TextProperty,
                    new Binding() { Path = "Date", Converter = new MessageDateConverter() }
                );
                Grid.SetColumn(dateLabel, 1);
                Grid.SetRow(dateLabel, 2);
                // Uses the same platform font choice as the message label so both texts match.
                dateLabel.FontFamily = Device.RuntimePlatform == Device.Android ? "segoeprb.ttf#Segoe Print"
                    : Device.RuntimePlatform == Device.iOS ? "Segoe Print" : null;
                imageGrid.Children.Add(dateLabel);
                // Placed in column 3 of the footer row and pushed to the end so the status icon
                // lines up with the right edge of the card.
                var statusView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(5, 0, 0, 0),
                };
                Grid.SetColumn(statusView, 3);
                Grid.SetRow(statusView, 2);
                var statusImage = new Image();
                // Visibility depends on IsGroup through ReadedShowHideConverter, while the picture
                // comes from Status through StatusEmojiConverter. The two bindings are
                // independent.
                statusImage.SetBinding(Image.IsVisibleProperty,
                    new Binding() { Path = "IsGroup", Converter = new ReadedShowHideConverter()}
                );
                statusImage.SetBinding(Image.SourceProperty,
                    new Binding() { Path = "Status", Converter = new StatusEmojiConverter() }
                );
                statusImage.HorizontalOptions = LayoutOptions.End;
                statusView.Children.Add(statusImage);
                imageGrid.Children.Add(statusView);
                // Views are nested from the inside out: imageGrid goes into contentStack, then
                // contentGrid, then the outer grid. The grid row and column values set earlier
                // take effect at these adds.
                contentStack.Children.Add(imageGrid);
                contentGrid.Children.Add(contentStack);
                grid.Children.Add(contentGrid);
                var stackLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                stackLayout.Children.Add(grid);
                // The frame is the visible card. Color(1,1,1,1) is opaque white, with rounded
                // corners, 10-unit inner padding and a 5-unit gap between cards. EndAndExpand
                // pushes the card to the right side of the row.
                var frm = new Frame();
                frm.CornerRadius = 10;
                frm.OutlineColor = Color.Transparent;
                frm.Padding = new Thickness(10, 10, 10, 10);
                frm.HorizontalOptions = LayoutOptions.EndAndExpand;
                frm.BackgroundColor = new Color(1, 1, 1, 1);
                frm.Margin = new Thickness(5, 5, 5, 5);
                frm.Content = stackLayout;
                ViewCell viewCell = new ViewCell();
                viewCell.View = frm;

                // A ListView template must produce a Cell, so the frame is wrapped in a ViewCell
                // as the template's root.
                return viewCell;
            });
        }
    }

}
