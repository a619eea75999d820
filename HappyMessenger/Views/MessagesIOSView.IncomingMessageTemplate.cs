/*
 * Builds, in code, the list cell shown for an incoming chat message: a ViewCell whose content is a
 * grid of bound labels and images framed by a nine-tile bubble. LoadDataTemplate assembles the
 * inner message grid, places it in the centre cell of a 3x3 border grid, and nests that inside an
 * outer grid and stack. Three static helpers supply the border tiles, the media thumbnails and the
 * tap recognizers. Every control binds to properties of the cell's binding context, and every tap
 * is routed to a handler method on root, so root must be assigned before LoadDataTemplate is
 * called.
 */
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Interfaces;
using System;
using Xamarin.Forms;

namespace HappyMessenger.Views
{
    public partial class MessagesIOSView : MessagePage, IRefreshable, IImageRefreshor
    {
        private sealed partial class IncomingMessageTemplate
        {
            /// <summary>
            /// Page whose handler methods receive the cell's taps; LoadDataTemplate reads its
            /// handlers when wiring each tap, so a null value fails there.
            /// </summary>
            internal MessagesIOSView root;

            /// <summary>
            /// Each call builds a fresh control tree, so no element is shared between cells; the
            /// returned object is the ViewCell that wraps the outermost stack.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Android needs the "file#family" form to find a bundled font and iOS takes the
                // family name; any other platform gets null, which leaves the default font in
                // place.
                string messageFont = Device.RuntimePlatform == Device.Android
                    ? "segoeprb.ttf#Segoe Print"
                    : Device.RuntimePlatform == Device.iOS ? "Segoe Print" : null;

                // Three auto columns and four auto rows: row 0 holds the sender name, row 1 a
                // media thumbnail, row 2 the text, and row 3 the listen icon (column 0) beside the
                // date (column 1).
                var messageGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                messageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                messageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                messageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                messageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                messageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var fromNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White,
                    FontFamily = messageFont
                };
                fromNameLabel.SetBinding(Label.TextProperty, new Binding("FromName"));
                // The sender line is visible only as decided by IsGroupBoolConverter from IsGroup,
                // so whether the name shows depends on that converter rather than on FromName.
                fromNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGroup", converter: new IsGroupBoolConverter()));
                Grid.SetColumn(fromNameLabel, 0);
                Grid.SetRow(fromNameLabel, 0);
                Grid.SetColumnSpan(fromNameLabel, 3);
                messageGrid.Children.Add(fromNameLabel);

                // All four media images sit in row 1 spanning all three columns, so they overlap;
                // their bindings to IsImage, IsVideo, IsLocation and IsAudio decide which one is
                // visible. Only the photo shows the bound picture itself.
                var photoImage = CreateMediaImage("IsImage", 150d);
                photoImage.SetBinding(Image.SourceProperty, new Binding("ImageFile"));
                AddTap(photoImage, root.TapGestureRecognizer_Tapped);
                messageGrid.Children.Add(photoImage);

                var videoImage = CreateMediaImage("IsVideo", 150d);
                // Video, location and audio show a fixed placeholder picture and keep their bound
                // value in TagSetter.TagProperty rather than displaying it.
                videoImage.Source = "fakevideo.png";
                videoImage.SetBinding(TagSetter.TagProperty, new Binding("VideoFile"));
                AddTap(videoImage, root.VideoImage_Tapped);
                messageGrid.Children.Add(videoImage);

                var locationImage = CreateMediaImage("IsLocation", 150d);
                locationImage.Source = "fakelocation.png";
                locationImage.SetBinding(TagSetter.TagProperty, new Binding("LocationData"));
                AddTap(locationImage, root.LocationImage_Tapped);
                messageGrid.Children.Add(locationImage);

                // The audio thumbnail is 150 wide like the others but only 50 high.
                var audioImage = CreateMediaImage("IsAudio", 50d);
                audioImage.Source = "fakeaudiowhite.png";
                audioImage.SetBinding(TagSetter.TagProperty, new Binding("AudioFile"));
                AddTap(audioImage, root.AudioImage_Tapped);
                messageGrid.Children.Add(audioImage);

                var messageLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.White,
                    FontFamily = messageFont
                };
                messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
                Grid.SetColumn(messageLabel, 0);
                Grid.SetRow(messageLabel, 2);
                Grid.SetColumnSpan(messageLabel, 3);
                messageGrid.Children.Add(messageLabel);

                var listenImage = new Image
                {
                    Source = "listenmessageop.png",
                    Margin = new Thickness(0d, 0d, 5d, 5d)
                };
                // Visibility is derived from Message through NullCheckConverter, and the same text
                // is stored as the icon's tag.
                listenImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Message", converter: new NullCheckConverter()));
                listenImage.SetBinding(TagSetter.TagProperty, new Binding("Message"));
                Grid.SetColumn(listenImage, 0);
                Grid.SetRow(listenImage, 3);
                AddTap(listenImage, root.Listen_Tapped);
                messageGrid.Children.Add(listenImage);

                var dateLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = Color.White,
                    FontFamily = messageFont
                };
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: new MessageDateConverter()));
                Grid.SetColumn(dateLabel, 1);
                Grid.SetRow(dateLabel, 3);
                messageGrid.Children.Add(dateLabel);

                // Column 1, row 1 is the centre tile of bubbleGrid, so the message content is
                // drawn over omc.png with the eight edge and corner tiles around it.
                var contentStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(contentStack, 1);
                Grid.SetRow(contentStack, 1);
                contentStack.Children.Add(messageGrid);

                // Margins add up with outerGrid's: 5 on the left, 20 + 20 = 40 on the right and 2
                // + 2 = 4 above and below, which keeps the bubble toward the left edge.
                var bubbleGrid = new Grid
                {
                    Margin = new Thickness(5d, 2d, 20d, 2d),
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                Grid.SetColumn(bubbleGrid, 0);
                Grid.SetRow(bubbleGrid, 0);
                bubbleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                bubbleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                bubbleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                bubbleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                bubbleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                bubbleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The nine tiles are laid out corner, edge, corner per row; because every row and
                // column is Auto, the centre content sets the middle sizes and the tiles stretch
                // to fit them.
                bubbleGrid.Children.Add(CreateBorderImage("olt.png", 0, 0));
                bubbleGrid.Children.Add(CreateBorderImage("ott.png", 1, 0));
                bubbleGrid.Children.Add(CreateBorderImage("ort.png", 2, 0));
                bubbleGrid.Children.Add(CreateBorderImage("oml.png", 0, 1));
                bubbleGrid.Children.Add(CreateBorderImage("omc.png", 1, 1));
                bubbleGrid.Children.Add(CreateBorderImage("omr.png", 2, 1));
                bubbleGrid.Children.Add(CreateBorderImage("obl.png", 0, 2));
                bubbleGrid.Children.Add(CreateBorderImage("obm.png", 1, 2));
                bubbleGrid.Children.Add(CreateBorderImage("obr.png", 2, 2));
                bubbleGrid.Children.Add(contentStack);

                var outerGrid = new Grid
                {
                    Margin = new Thickness(0d, 2d, 20d, 2d),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent
                };
                // A single Auto column sizes the bubble to its content instead of stretching it
                // across the FillAndExpand width.
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                outerGrid.Children.Add(bubbleGrid);

                var cellStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                cellStack.Children.Add(outerGrid);

                return new ViewCell { View = cellStack };
            }

            /// <summary>
            /// Creates one bubble frame tile at the given cell; the 14 width request sets the side
            /// columns' width, and Aspect.Fill stretches the picture to whatever height its row
            /// ends up with.
            /// </summary>
            private static Image CreateBorderImage(string file, int column, int row)
            {
                var image = new Image
                {
                    Aspect = Aspect.Fill,
                    WidthRequest = 14d,
                    Source = file
                };
                Grid.SetColumn(image, column);
                Grid.SetRow(image, row);
                return image;
            }

            /// <summary>
            /// Creates a thumbnail with a fixed 150 width and the given height, cropped by
            /// AspectFill, whose visibility binds to the named boolean path; callers set the source
            /// or tag themselves.
            /// </summary>
            private static Image CreateMediaImage(string visibilityPath, double heightRequest)
            {
                var image = new Image
                {
                    WidthRequest = 150d,
                    HeightRequest = heightRequest,
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
                Grid.SetColumn(image, 0);
                Grid.SetRow(image, 1);
                Grid.SetColumnSpan(image, 3);
                return image;
            }

            /// <summary>
            /// Adds a new recognizer per view, so each view raises its own Tapped event and the
            /// handler receives that view as sender.
            /// </summary>
            private static void AddTap(View view, EventHandler handler)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += handler;
                view.GestureRecognizers.Add(tap);
            }
        }
    }
}
