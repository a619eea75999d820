/*
 * Builds the list cell for messages sent by the current user: a right-aligned chat bubble drawn
 * from nine stretched image pieces around a content grid. In the content grid, row 0 holds four
 * overlapping media previews, each shown through its own boolean binding. Row 1 holds the message
 * text, and row 2 holds a listen icon, the formatted date and a status icon. Every value is bound
 * by property path, so the cell shows nothing item-specific until the list gives it a binding
 * context. Three static helpers build the bubble pieces, the media previews and the
 * platform-specific font.
 */
using System;
using System.Collections.Generic;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;

namespace HappyMessenger.Views
{
    public partial class MessagesIOSView : CustomControls.MessagePage, IRefreshable, IImageRefreshor
    {
        #region Instance variables

        #endregion

        private ViewCell CreateOwnMessageCell()
        {
            var bubbleGrid = new Grid
            {
                Margin = new Thickness(2, 2, 2, 2),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent
            };
            bubbleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // frameGrid spans both rows, so the fixed 30-unit row gives the bubble a minimum
            // height even when the content is short; the Auto row grows with longer content.
            bubbleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            bubbleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The left margin of 10 against 2 on the other sides keeps a small gap on the bubble's
            // left as it grows leftward from the end edge.
            var frameGrid = new Grid
            {
                Margin = new Thickness(10, 2, 2, 2),
                HorizontalOptions = LayoutOptions.End,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetColumn(frameGrid, 0);
            Grid.SetRow(frameGrid, 0);
            Grid.SetRowSpan(frameGrid, 2);
            // The three Auto columns and three Auto rows form a 3x3 layout: the bubble image
            // pieces fill all nine cells, and the content also sits in the centre cell (1,1).
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            frameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            frameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Nine-slice bubble: the 14-wide pieces in the outer columns keep their width, while
            // the Fill aspect lets each piece stretch to whatever size its row and column take
            // from the content.
            AddBubblePiece(frameGrid, "lt.png", 0, 0);
            AddBubblePiece(frameGrid, "tt.png", 1, 0);
            AddBubblePiece(frameGrid, "rt.png", 2, 0);
            AddBubblePiece(frameGrid, "ml.png", 0, 1);
            AddBubblePiece(frameGrid, "mc.png", 1, 1);
            AddBubblePiece(frameGrid, "mr.png", 2, 1);
            AddBubblePiece(frameGrid, "bl.png", 0, 2);
            AddBubblePiece(frameGrid, "bm.png", 1, 2);
            AddBubblePiece(frameGrid, "br.png", 2, 2);

            var contentStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            // This shares cell (1,1) with the mc.png piece; it is added to frameGrid after all
            // nine pieces, so it draws on top of the centre image.
            Grid.SetColumn(contentStack, 1);
            Grid.SetRow(contentStack, 1);

            var contentGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // All four previews share row 0, columns 0 to 2; only those whose boolean property
            // binds true are visible. Audio uses a 50-unit height against 150 for the others.
            var pictureImage = CreateMediaImage("IsImage", 150, TapGestureRecognizer_Tapped);
            pictureImage.SetBinding(Image.SourceProperty, "ImageFile");
            contentGrid.Children.Add(pictureImage);

            var videoImage = CreateMediaImage("IsVideo", 150, VideoImage_Tapped);
            // Video, location and audio show a fixed placeholder picture; the bound file or data
            // goes into TagSetter's Tag property instead of the image source.
            videoImage.Source = "fakevideo.png";
            videoImage.SetBinding(CustomControls.TagSetter.TagProperty, "VideoFile");
            contentGrid.Children.Add(videoImage);

            var locationImage = CreateMediaImage("IsLocation", 150, LocationImage_Tapped);
            locationImage.Source = "fakelocation.png";
            locationImage.SetBinding(CustomControls.TagSetter.TagProperty, "LocationData");
            contentGrid.Children.Add(locationImage);

            var audioImage = CreateMediaImage("IsAudio", 50, AudioImage_Tapped);
            audioImage.Source = "fakeaudioblack.png";
            audioImage.SetBinding(CustomControls.TagSetter.TagProperty, "AudioFile");
            contentGrid.Children.Add(audioImage);

            var messageLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = GetMessageFontFamily()
            };
            messageLabel.SetBinding(Label.TextProperty, "Message");
            Grid.SetColumn(messageLabel, 0);
            // Spanning all four Auto columns lets long text take the combined width instead of
            // being squeezed into column 0.
            Grid.SetColumnSpan(messageLabel, 4);
            Grid.SetRow(messageLabel, 1);
            contentGrid.Children.Add(messageLabel);

            var listenImage = new Image
            {
                Source = "listenmessageme.png",
                Margin = new Thickness(0, 0, 5, 5)
            };
            // Visibility goes through NullCheckConverter on Message. The same text is also copied
            // into Tag, where it can be read alongside the Listen_Tapped handler.
            listenImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Message", converter: new CustomControls.NullCheckConverter()));
            listenImage.SetBinding(CustomControls.TagSetter.TagProperty, "Message");
            Grid.SetColumn(listenImage, 0);
            Grid.SetRow(listenImage, 2);
            var listenTap = new TapGestureRecognizer();
            listenTap.Tapped += Listen_Tapped;
            listenImage.GestureRecognizers.Add(listenTap);
            contentGrid.Children.Add(listenImage);

            var dateLabel = new Label
            {
                TextColor = new Color(0.4, 0.4, 0.4, 1),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = GetMessageFontFamily()
            };
            // Date is turned into display text by MessageDateConverter; the label sits in column
            // 1, right after the listen icon in column 0.
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: new CustomControls.MessageDateConverter()));
            Grid.SetColumn(dateLabel, 1);
            Grid.SetRow(dateLabel, 2);
            contentGrid.Children.Add(dateLabel);

            var statusStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(5, 0, 0, 0)
            };
            // Column 2 is left empty here, so the status sits in column 3 and is end-aligned
            // toward the bubble's right edge.
            Grid.SetColumn(statusStack, 3);
            Grid.SetRow(statusStack, 2);

            var statusImage = new Image { HorizontalOptions = LayoutOptions.End };
            // Two bindings on different paths: IsGroup, through ReadedShowHideConverter, decides
            // visibility, and Status, through StatusEmojiConverter, picks the icon.
            statusImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGroup", converter: new CustomControls.ReadedShowHideConverter()));
            statusImage.SetBinding(Image.SourceProperty, new Binding("Status", converter: new CustomControls.StatusEmojiConverter()));
            statusStack.Children.Add(statusImage);
            contentGrid.Children.Add(statusStack);

            // Nesting from the inside out: contentGrid, contentStack, frameGrid, bubbleGrid and
            // rowStack.
            contentStack.Children.Add(contentGrid);
            frameGrid.Children.Add(contentStack);
            bubbleGrid.Children.Add(frameGrid);

            // rowStack fills the whole row width; that spare width lets bubbleGrid's End option
            // push the bubble to the right side.
            var rowStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            rowStack.Children.Add(bubbleGrid);

            return new ViewCell { View = rowStack };
        }

        /// <summary>
        /// Adds one fixed-width stretched image to the given grid cell; frameGrid's 3x3 layout
        /// calls it for each cell.
        /// </summary>
        private static void AddBubblePiece(Grid grid, string source, int column, int row)
        {
            var piece = new Image
            {
                Aspect = Aspect.Fill,
                WidthRequest = 14,
                Source = source
            };
            Grid.SetColumn(piece, column);
            Grid.SetRow(piece, row);
            grid.Children.Add(piece);
        }

        /// <summary>
        /// Every preview is 150 wide and only its height varies. It binds IsVisible to the given
        /// boolean path, sits in row 0 across columns 0 to 2, and sends taps to the given handler.
        /// </summary>
        private static Image CreateMediaImage(string visibilityPath, double height, EventHandler tapped)
        {
            var image = new Image
            {
                WidthRequest = 150,
                HeightRequest = height,
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            Grid.SetColumn(image, 0);
            Grid.SetRow(image, 0);
            Grid.SetColumnSpan(image, 3);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            image.GestureRecognizers.Add(tap);
            return image;
        }

        /// <summary>
        /// Returns an OnPlatform&lt;string&gt; where a string is expected, which relies on its
        /// implicit conversion to pick the value for the running platform. Android names the font
        /// file followed by the family after '#', while iOS uses the family name alone.
        /// </summary>
        private static string GetMessageFontFamily()
        {
            var fontFamily = new OnPlatform<string>();
            fontFamily.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "segoeprb.ttf#Segoe Print" });
            fontFamily.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "Segoe Print" });
            return fontFamily;
        }
    }
}
