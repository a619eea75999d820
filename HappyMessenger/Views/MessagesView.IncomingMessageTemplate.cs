/*
 * Builds, in code, the list cell for an incoming message on the messages page: a rounded frame
 * around a grid whose children bind by path to properties of the cell's message object. The grid
 * has four rows. Row 0 holds the sender name. Row 1 holds overlapping media views, each shown or
 * hidden by its own boolean. Row 2 holds the text, and row 3 holds a listen icon and the date.
 * Taps on media and on the listen icon go to the page's handlers, and the bound file or data
 * travels on the tapped view through TagSetter.TagProperty or the image source. Every label takes
 * its font from the shared platform switch in MessageFontFamily.
 */
using FFImageLoading.Forms;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
        /// <summary>
        /// Android names the font as an asset file plus family, in the form "file#family". iOS
        /// takes the family name alone. Any other platform gets null, which leaves the label's
        /// default font.
        /// </summary>
        private static string MessageFontFamily
        {
            get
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
        }

        /// <summary>
        /// Each call builds a new, independent view tree, so every row of the list gets its own
        /// controls and tap recognizers. Values arrive only through the path bindings once the list
        /// sets the cell's BindingContext.
        /// </summary>
        private ViewCell CreateMessageCell()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            // Content rows span all three auto-width columns. Only row 3 splits them: the listen
            // icon sits in column 0, the date in column 1, and column 2 stays empty.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // All rows are auto height, so a row whose only children are hidden takes no vertical
            // space.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var fromLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                FontFamily = MessageFontFamily
            };
            fromLabel.SetBinding(Label.TextProperty, "FromName");
            // The name row shows only when IsGroupBoolConverter turns IsGroup into true. When it
            // is hidden, row 0 collapses.
            fromLabel.SetBinding(VisualElement.IsVisibleProperty, "IsGroup", converter: new IsGroupBoolConverter());
            Grid.SetColumn(fromLabel, 0);
            Grid.SetRow(fromLabel, 0);
            Grid.SetColumnSpan(fromLabel, 3);
            grid.Children.Add(fromLabel);

            // DownsampleToViewSize makes FFImageLoading decode the picture near the 150x150
            // request rather than at full resolution. AspectFill crops it to fill that square.
            var pictureImage = new CachedImage
            {
                WidthRequest = 150,
                HeightRequest = 150,
                DownsampleToViewSize = true,
                Aspect = Aspect.AspectFill
            };
            pictureImage.SetBinding(VisualElement.IsVisibleProperty, "IsImage");
            pictureImage.SetBinding(CachedImage.SourceProperty, "ImageFile");
            // The picture, video, location and audio views all occupy row 1 and span three
            // columns. They overlap, and the IsImage, IsVideo, IsLocation and IsAudio bindings
            // decide which of them appear.
            Grid.SetColumn(pictureImage, 0);
            Grid.SetRow(pictureImage, 1);
            Grid.SetColumnSpan(pictureImage, 3);
            var pictureTap = new TapGestureRecognizer();
            pictureTap.Tapped += TapGestureRecognizer_Tapped;
            pictureImage.GestureRecognizers.Add(pictureTap);
            grid.Children.Add(pictureImage);

            // Video, location and audio show a fixed placeholder picture. The real payload is
            // bound to TagSetter.TagProperty, so the tap handler can read it from the tapped view.
            var videoImage = new Image
            {
                WidthRequest = 150,
                HeightRequest = 150,
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("fakevideo.png")
            };
            videoImage.SetBinding(VisualElement.IsVisibleProperty, "IsVideo");
            videoImage.SetBinding(TagSetter.TagProperty, "VideoFile");
            Grid.SetColumn(videoImage, 0);
            Grid.SetRow(videoImage, 1);
            Grid.SetColumnSpan(videoImage, 3);
            var videoTap = new TapGestureRecognizer();
            videoTap.Tapped += VideoImage_Tapped;
            videoImage.GestureRecognizers.Add(videoTap);
            grid.Children.Add(videoImage);

            var locationImage = new Image
            {
                WidthRequest = 150,
                HeightRequest = 150,
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("fakelocation.png")
            };
            locationImage.SetBinding(VisualElement.IsVisibleProperty, "IsLocation");
            locationImage.SetBinding(TagSetter.TagProperty, "LocationData");
            Grid.SetColumn(locationImage, 0);
            Grid.SetRow(locationImage, 1);
            Grid.SetColumnSpan(locationImage, 3);
            var locationTap = new TapGestureRecognizer();
            locationTap.Tapped += LocationImage_Tapped;
            locationImage.GestureRecognizers.Add(locationTap);
            grid.Children.Add(locationImage);

            // The audio placeholder is a 150x50 strip instead of the 150x150 square used by the
            // other media views.
            var audioImage = new Image
            {
                WidthRequest = 150,
                HeightRequest = 50,
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("fakeaudiowhite.png")
            };
            audioImage.SetBinding(VisualElement.IsVisibleProperty, "IsAudio");
            audioImage.SetBinding(TagSetter.TagProperty, "AudioFile");
            Grid.SetColumn(audioImage, 0);
            Grid.SetRow(audioImage, 1);
            Grid.SetColumnSpan(audioImage, 3);
            var audioTap = new TapGestureRecognizer();
            audioTap.Tapped += AudioImage_Tapped;
            audioImage.GestureRecognizers.Add(audioTap);
            grid.Children.Add(audioImage);

            // The message text sits in a StackLayout in row 2, spanning the full width above the
            // listen icon and date.
            var messageLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(messageLayout, 0);
            Grid.SetRow(messageLayout, 2);
            Grid.SetColumnSpan(messageLayout, 3);
            var messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                FontFamily = MessageFontFamily
            };
            messageLabel.SetBinding(Label.TextProperty, "Message");
            messageLayout.Children.Add(messageLabel);
            grid.Children.Add(messageLayout);

            var listenImage = new Image
            {
                Source = ImageSource.FromFile("listenmessageop.png"),
                Margin = new Thickness(0, 0, 5, 5)
            };
            // The icon's visibility comes from Message through NullCheckConverter. Its tag carries
            // the same text, so Listen_Tapped has the words to play.
            listenImage.SetBinding(VisualElement.IsVisibleProperty, "Message", converter: new NullCheckConverter());
            listenImage.SetBinding(TagSetter.TagProperty, "Message");
            Grid.SetColumn(listenImage, 0);
            // The icon takes no column span and stays in column 0, leaving column 1 free for the
            // date.
            Grid.SetRow(listenImage, 3);
            var listenTap = new TapGestureRecognizer();
            listenTap.Tapped += Listen_Tapped;
            listenImage.GestureRecognizers.Add(listenTap);
            grid.Children.Add(listenImage);

            var dateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                FontFamily = MessageFontFamily
            };
            // MessageDateConverter turns the bound Date into the label text, shown at micro size
            // beside the listen icon.
            dateLabel.SetBinding(Label.TextProperty, "Date", converter: new MessageDateConverter());
            Grid.SetColumn(dateLabel, 1);
            Grid.SetRow(dateLabel, 3);
            grid.Children.Add(dateLabel);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            content.Children.Add(grid);

            // StartAndExpand places the bubble at the start edge of the row. The fixed salmon
            // background and white text set incoming messages apart from outgoing ones.
            var frame = new Frame
            {
                CornerRadius = 10,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.FromHex("#FE9176"),
                Margin = new Thickness(5),
                Content = content
            };

            return new ViewCell { View = frame };
        }

    }
}
