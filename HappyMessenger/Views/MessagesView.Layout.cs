/*
 * Builds the messages page in code. It adds three toolbar items, hidden delete and translate hint
 * panels, and a row-recycling list bound to "List" whose cells come from a selector over the "op"
 * and "me" templates. A hidden attachment chooser and an input bar follow, and fields keep the
 * controls that are reached later.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using HappyMessenger.CustomControls;
using HappyMessenger.TemplateSelectors;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : CustomControls.MessagePage, IRefreshable,IImageRefreshor
    {
        private ToolbarItem deleteBtn;
        private ToolbarItem translateBtn;
        private ToolbarItem userInfo;
        /// <summary>
        /// Like translatePanel and attachmentPanel, this panel starts with IsVisible false and with
        /// Scale and Opacity at 0, so showing it needs all three changed.
        /// </summary>
        private StackLayout deletePanel;
        private StackLayout translatePanel;
        private CustomPicker source;
        private Button switchBtn;
        private CustomPicker target;
        private Switch isSendTranslateSwitch;
        private StackLayout translatingPanel;
        private ListView MessageListView;
        private StackLayout attachmentPanel;
        private Button cameraBtn;
        private Button imageBtn;
        private Button locationBtn;
        private Button atCloseBtn;
        private Button attachmentBtn;
        private Button microphoneBtn;
        private StackLayout selectedPanel;
        private Image selectedAttachment;
        private Button closeSelectedPanelBtn;
        private CustomEditor msgInput;
        private Button sendBtn;

        /// <summary>
        /// selectedPanel and msgInput both go in column 2 of the input grid, so they share one cell
        /// and overlap.
        /// </summary>
        private void InitializeComponent()
        {
            Color pageBackground = Color.FromRgb(239, 239, 239);
            Color accent = Color.FromRgb(243, 86, 45);
            string fontFamily = Device.RuntimePlatform == Device.Android
                ? "segoeprb.ttf#Segoe Print"
                : Device.RuntimePlatform == Device.iOS ? "Segoe Print" : null;
            double smallFont = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            double microFont = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            var resources = new ResourceDictionary();

            var opTemplate = new DataTemplate(CreateMessageCell);
            resources.Add("op", opTemplate);

            var meTemplate = LoadDataTemplate();
            resources.Add("me", meTemplate);

            var messageTemplateSelector = new MessageTemplateSelector
            {
                opTemplate = opTemplate,
                meTemplate = meTemplate
            };
            resources.Add("messageDataTemplateSelector", messageTemplateSelector);

            Title = "Alex Sample";
            BackgroundColor = pageBackground;
            Resources = resources;

            deleteBtn = new ToolbarItem { Text = "Sil", Icon = "maindelete.png" };
            ToolbarItems.Add(deleteBtn);
            translateBtn = new ToolbarItem { Text = "Mesajları Çevir", Icon = "translate.png" };
            ToolbarItems.Add(translateBtn);
            userInfo = new ToolbarItem { Text = "Kişi Bilgisi", Icon = "userinfo.png" };
            ToolbarItems.Add(userInfo);

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Delete mode hint
            deletePanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = accent,
                Scale = 0,
                Opacity = 0,
                IsVisible = false
            };
            deletePanel.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallFont,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Silmek istediğiniz mesajın üstüne dokunun. Kapatmak için sil butonuna basın",
                FontFamily = fontFamily
            });
            rootLayout.Children.Add(deletePanel);

            // Translate mode panel
            translatePanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = accent,
                Scale = 0,
                Opacity = 0,
                IsVisible = false
            };
            translatePanel.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallFont,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Çeviri yapmak istediğiniz mesajın üstüne dokunun. Kapatmak için çeviri butonuna basın",
                FontFamily = fontFamily
            });

            var languageGrid = new Grid
            {
                BackgroundColor = accent,
                RowSpacing = 0,
                Padding = new Thickness(10, 2, 2, 2)
            };
            languageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            languageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            languageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            languageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            languageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            source = new CustomPicker
            {
                ItemDisplayBinding = new Binding("Text"),
                BackgroundColor = Color.Transparent,
                TextColor = Color.White
            };
            languageGrid.Children.Add(source, 0, 0);

            switchBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Image = "switchbtn.png"
            };
            languageGrid.Children.Add(switchBtn, 1, 0);

            target = new CustomPicker
            {
                ItemDisplayBinding = new Binding("Text"),
                BackgroundColor = Color.Transparent,
                TextColor = Color.White
            };
            languageGrid.Children.Add(target, 2, 0);

            var sendTranslatedLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallFont,
                TextColor = Color.White,
                Text = "Mesajımı tercüme ederek gönder",
                Margin = new Thickness(5),
                FontFamily = fontFamily
            };
            languageGrid.Children.Add(sendTranslatedLabel, 0, 1);
            Grid.SetColumnSpan(sendTranslatedLabel, 3);

            isSendTranslateSwitch = new Switch
            {
                IsToggled = false,
                HorizontalOptions = LayoutOptions.End
            };
            languageGrid.Children.Add(isSendTranslateSwitch, 2, 1);
            translatePanel.Children.Add(languageGrid);

            translatingPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = accent,
                Scale = 1,
                Opacity = 1,
                IsVisible = false
            };
            translatingPanel.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallFont,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Çeviriliyor...",
                FontFamily = fontFamily
            });
            translatePanel.Children.Add(translatingPanel);
            rootLayout.Children.Add(translatePanel);

            // Message list
            MessageListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = pageBackground
            };
            MessageListView.SetBinding(ListView.ItemsSourceProperty, "List");
            MessageListView.ItemTemplate = messageTemplateSelector;
            MessageListView.HasUnevenRows = true;
            rootLayout.Children.Add(MessageListView);

            // Attachment choices
            attachmentPanel = new StackLayout
            {
                Padding = new Thickness(5),
                IsVisible = false,
                Opacity = 0,
                Scale = 0,
                BackgroundColor = Color.White
            };

            var attachmentGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 1,
                ColumnSpacing = 10,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(attachmentGrid, 0);
            Grid.SetRow(attachmentGrid, 0);
            for (int i = 0; i < 4; i++)
            {
                attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            attachmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            cameraBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Image = "atcamera.png"
            };
            attachmentGrid.Children.Add(cameraBtn, 0, 0);
            attachmentGrid.Children.Add(new Label
            {
                Text = "Kamera",
                TextColor = accent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = microFont,
                FontFamily = fontFamily
            }, 0, 1);

            imageBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                Image = "atimage.png"
            };
            attachmentGrid.Children.Add(imageBtn, 1, 0);
            attachmentGrid.Children.Add(new Label
            {
                Text = "Galeriden",
                TextColor = accent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = microFont,
                FontFamily = fontFamily
            }, 1, 1);

            locationBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                Image = "atlocation.png"
            };
            attachmentGrid.Children.Add(locationBtn, 2, 0);
            attachmentGrid.Children.Add(new Label
            {
                Text = "Konum",
                TextColor = accent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = microFont,
                FontFamily = fontFamily
            }, 2, 1);

            atCloseBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                Image = "atclose.png"
            };
            attachmentGrid.Children.Add(atCloseBtn, 3, 0);
            attachmentGrid.Children.Add(new Label
            {
                Text = "İptal",
                TextColor = accent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = microFont,
                FontFamily = fontFamily
            }, 3, 1);

            attachmentPanel.Children.Add(attachmentGrid);
            rootLayout.Children.Add(attachmentPanel);

            // Input bar
            var inputBar = new StackLayout { BackgroundColor = Color.White };

            var inputGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(inputGrid, 0);
            Grid.SetRow(inputGrid, 0);
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            attachmentBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Opacity = 1,
                Scale = 1,
                Image = "attachment.png"
            };
            inputGrid.Children.Add(attachmentBtn, 0, 0);

            microphoneBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Opacity = 1,
                Scale = 1,
                Image = "microphone.png"
            };
            inputGrid.Children.Add(microphoneBtn, 1, 0);

            selectedPanel = new StackLayout
            {
                Padding = new Thickness(10),
                Orientation = StackOrientation.Horizontal,
                IsVisible = false
            };
            selectedAttachment = new Image
            {
                Source = ImageSource.FromFile("noimage.png"),
                Opacity = 1,
                Scale = 1,
                WidthRequest = 150,
                HeightRequest = 150
            };
            selectedPanel.Children.Add(selectedAttachment);
            closeSelectedPanelBtn = new Button
            {
                Image = "attachmentclose.png",
                BackgroundColor = Color.Transparent
            };
            selectedPanel.Children.Add(closeSelectedPanelBtn);
            inputGrid.Children.Add(selectedPanel, 2, 0);

            msgInput = new CustomEditor
            {
                Keyboard = Keyboard.Chat,
                BackgroundColor = Color.Transparent,
                TextColor = accent,
                Opacity = 1,
                Scale = 1,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)),
                FontFamily = fontFamily
            };
            inputGrid.Children.Add(msgInput, 2, 0);

            sendBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 2, 10, 2),
                BorderColor = Color.Transparent,
                Scale = 1,
                Opacity = 1,
                Image = "send.png"
            };
            inputGrid.Children.Add(sendBtn, 3, 0);

            inputBar.Children.Add(inputGrid);
            rootLayout.Children.Add(inputBar);

            Content = rootLayout;
        }
    }
}
