using FFImageLoading.Forms;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    using System.IO;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
        public MessagesView()
        {
            InitializeComponent();
            ListView.ItemTapped += (sender, args) => ListView.SelectedItem = null;
        }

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
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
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
            fromLabel.SetBinding(VisualElement.IsVisibleProperty, "IsGroup", converter: new IsGroupBoolConverter());
            Grid.SetColumn(fromLabel, 0);
            Grid.SetRow(fromLabel, 0);
            Grid.SetColumnSpan(fromLabel, 3);
            grid.Children.Add(fromLabel);

            var pictureImage = new CachedImage
            {
                WidthRequest = 150,
                HeightRequest = 150,
                DownsampleToViewSize = true,
                Aspect = Aspect.AspectFill
            };
            pictureImage.SetBinding(VisualElement.IsVisibleProperty, "IsImage");
            pictureImage.SetBinding(CachedImage.SourceProperty, "ImageFile");
            Grid.SetColumn(pictureImage, 0);
            Grid.SetRow(pictureImage, 1);
            Grid.SetColumnSpan(pictureImage, 3);
            var pictureTap = new TapGestureRecognizer();
            pictureTap.Tapped += TapGestureRecognizer_Tapped;
            pictureImage.GestureRecognizers.Add(pictureTap);
            grid.Children.Add(pictureImage);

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
            listenImage.SetBinding(VisualElement.IsVisibleProperty, "Message", converter: new NullCheckConverter());
            listenImage.SetBinding(TagSetter.TagProperty, "Message");
            Grid.SetColumn(listenImage, 0);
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
            dateLabel.SetBinding(Label.TextProperty, "Date", converter: new MessageDateConverter());
            Grid.SetColumn(dateLabel, 1);
            Grid.SetRow(dateLabel, 3);
            grid.Children.Add(dateLabel);

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            content.Children.Add(grid);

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

        public void RefreshData(object sender, EventArgs e)
        {
            Influence data = (Influence)sender;
            if (data.Type == "InProgress")
            {
                if ((data.Current == 0) && (data.Total == 0))
                {
                    this.ActivityIndicator.IsVisible = data.Show;
                }
                else
                {
                    this.ActivityIndicator.IsVisible = true;
                    string text = $"{(data.Current/(1024*1024)).ToString("#.00")} MB of {(data.Total / (1024 * 1024)).ToString("#.00")} loaded";
                    this.ActivityIndicator_Label.Text = text;
                }
            }
            else if(data.Type == "Done")
            {
                this.ActivityIndicator.IsVisible = false;
                this.Audio_Editor.Text = string.Empty;
            }
        }

        private void Listen_Tapped(object sender, System.EventArgs e)
        {
            Image img = (Image)sender;
            if (string.Format(img.Source.ToString()).EndsWithExt(Constants.SupportedAudioFile))
            {
                Task.Run(async () =>
                {
                    string AudioFile = string.Format(img.Source.ToString()).GetMediaSource();
                    string imageFile = Path.GetFileNameWithoutExtension(AudioFile).Replace("Audio", "image");
                    await HappyMessengerServices.Instance.PlayAudio(AudioFile, imageFile);
                });
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            var image = (CachedImage)sender;
            var loader = DependencyService.Get<ILoad>();

#if __ANDROID__
            await Navigation.PushModalAsync(new CachedImagePage(image));
#elif __IOS__
            loader.ViewImage(image, await Color.FromHex("#2DB37C").ToUIColorAsync());
#endif
        }

        private void VideoImage_Tapped(object sender, System.EventArgs e)
        {
            Image VideoImage = (Image)sender;
            var media = DependencyService.Get<IMediaHelper>();
            var tag = VideoImage.GetValue(TagSetter.TagProperty);
            string VideoFile = string.Format(tag.ToString()).GetMediaSource();
            media.ViewVideo(VideoFile);
        }

        private void LocationImage_Tapped(object sender, EventArgs e)
        {
            Image LocationImage = (Image)sender;
            var tag = LocationImage.GetValue(TagSetter.TagProperty);
            string loc = tag.ToString();
            double latitude = double.Parse(loc.Split(',')[0]);
            double longitude = double.Parse(loc.Split(',')[1]);

            Place place = HappyMessengerServices.Instance.GetPlaceAsync(latitude, longitude).Result;
            double lat = place.results[place.results.Length - 1].geometry.location.lat;
            double Long = place.results[place.results.Length - 1].geometry.location.lng;

            try
            {
                var supportedLocationProvider = SupportedLocationProvider.HuaweiLocationProvider;
                ILocation location = DependencyService.Get<ILocation>();
                location.DisplayInMaps(lat, Long, supportedLocationProvider, lat + " " + Long);
            }
            catch (Exception ex)
            {
                Debugger.Log(0, "Error", ex.Message);
            }
        }

        private void AudioImage_Tapped(object sender, EventArgs e)
        {
            Image img = (Image)sender;
            string tag = Convert.ToString(img.GetValue(TagSetter.TagProperty));
            if (string.Format(tag).EndsWithExt(Constants.SupportedAudioFile))
            {
                string AudioFile = string.Format(tag).GetMediaSource();
                string imageFile = Path.GetFileNameWithoutExtension(AudioFile).Replace("Audio", "image");
                HappyMessengerServices.Instance.PlayAudio(AudioFile, imageFile);
            }
        }
    }
}
