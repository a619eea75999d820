/*
 * Builds the chat page's whole visual tree in code. It stacks delete and translate banners, the
 * message list bound to "List", an attachment chooser and an input bar. A selector in the page
 * resources picks the incoming or own-message template for each item. Banners and the attachment
 * panel start hidden at zero scale and opacity, and the fields keep references to them so other
 * code can show them.
 */
using HappyMessenger.CustomControls;
using HappyMessenger.TemplateSelectors;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesIOSView : CustomControls.MessagePage, IRefreshable, IImageRefreshor
    {
        private ToolbarItem deleteBtn;
        private ToolbarItem translateBtn;
        private ToolbarItem userInfo;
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
        /// Android needs the font file name plus the family name, while iOS takes the family name
        /// alone; other platforms get null and keep the default font.
        /// </summary>
        private static string PrintFontFamily()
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

        /// <summary>
        /// The order of root.Children.Add sets the vertical order on screen. translatingPanel sits
        /// inside translatePanel, so it only shows while that banner is visible.
        /// </summary>
        private void InitializeComponent()
        {
            var orange = Color.FromHex("#F3562D");
            var lightOrange = Color.FromHex("#FF8C5F");
            var background = Color.FromHex("#EFEFEF");

            // Resources
            var resources = new ResourceDictionary();
            var opTemplate = new DataTemplate(new IncomingMessageTemplate { root = this }.LoadDataTemplate);
            var meTemplate = new DataTemplate(CreateOwnMessageCell);
            resources.Add("op", opTemplate);
            resources.Add("me", meTemplate);
            var messageDataTemplateSelector = new MessageTemplateSelector();
            messageDataTemplateSelector.opTemplate = opTemplate;
            messageDataTemplateSelector.meTemplate = meTemplate;
            resources.Add("messageDataTemplateSelector", messageDataTemplateSelector);

            Resources = resources;
            Title = "Jane Doe";
            BackgroundColor = background;

            // Toolbar
            deleteBtn = new ToolbarItem { Text = "Sil", Icon = "maindelete.png" };
            ToolbarItems.Add(deleteBtn);
            translateBtn = new ToolbarItem { Text = "Mesajları Çevir", Icon = "translate.png" };
            ToolbarItems.Add(translateBtn);
            userInfo = new ToolbarItem { Text = "Kişi Bilgisi", Icon = "userinfo.png" };
            ToolbarItems.Add(userInfo);

            var root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Delete panel
            deletePanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = orange,
                Scale = 0,
                Opacity = 0,
                IsVisible = false
            };
            var deleteLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Silmek istediğiniz mesajın üstüne dokunun. Kapatmak için sil butonuna basın",
                FontFamily = PrintFontFamily()
            };
            deletePanel.Children.Add(deleteLabel);
            root.Children.Add(deletePanel);

            // Translate panel
            translatePanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = orange,
                Scale = 0,
                Opacity = 0,
                IsVisible = false
            };
            var translateLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Çeviri yapmak istediğiniz mesajın üstüne dokunun. Kapatmak için çeviri butonuna basın",
                FontFamily = PrintFontFamily()
            };
            translatePanel.Children.Add(translateLabel);

            var languageGrid = new Grid
            {
                BackgroundColor = orange,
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
            Grid.SetColumn(source, 0);
            Grid.SetRow(source, 0);
            languageGrid.Children.Add(source);

            switchBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Image = "switchbtn.png"
            };
            Grid.SetColumn(switchBtn, 1);
            Grid.SetRow(switchBtn, 0);
            languageGrid.Children.Add(switchBtn);

            target = new CustomPicker
            {
                ItemDisplayBinding = new Binding("Text"),
                BackgroundColor = Color.Transparent,
                TextColor = Color.White
            };
            Grid.SetColumn(target, 2);
            Grid.SetRow(target, 0);
            languageGrid.Children.Add(target);

            var sendTranslatedLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                Text = "Mesajımı tercüme ederek gönder",
                Margin = new Thickness(5),
                FontFamily = PrintFontFamily()
            };
            Grid.SetColumn(sendTranslatedLabel, 0);
            Grid.SetColumnSpan(sendTranslatedLabel, 3);
            Grid.SetRow(sendTranslatedLabel, 1);
            languageGrid.Children.Add(sendTranslatedLabel);

            isSendTranslateSwitch = new Switch
            {
                IsToggled = false,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(isSendTranslateSwitch, 2);
            Grid.SetRow(isSendTranslateSwitch, 1);
            languageGrid.Children.Add(isSendTranslateSwitch);

            translatePanel.Children.Add(languageGrid);

            translatingPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = orange,
                Scale = 1,
                Opacity = 1,
                IsVisible = false
            };
            var translatingLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Çeviriliyor...",
                FontFamily = PrintFontFamily()
            };
            translatingPanel.Children.Add(translatingLabel);
            translatePanel.Children.Add(translatingPanel);
            root.Children.Add(translatePanel);

            // Messages
            MessageListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = background
            };
            MessageListView.SetBinding(ListView.ItemsSourceProperty, "List");
            MessageListView.ItemTemplate = messageDataTemplateSelector;
            MessageListView.HasUnevenRows = true;
            root.Children.Add(MessageListView);

            // Attachment panel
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
                ColumnSpacing = 20,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(attachmentGrid, 0);
            Grid.SetRow(attachmentGrid, 0);
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            attachmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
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
            Grid.SetColumn(cameraBtn, 0);
            Grid.SetRow(cameraBtn, 0);
            attachmentGrid.Children.Add(cameraBtn);

            var cameraLabel = new Label
            {
                Text = "Kamera",
                TextColor = lightOrange,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = PrintFontFamily()
            };
            Grid.SetColumn(cameraLabel, 0);
            Grid.SetRow(cameraLabel, 1);
            attachmentGrid.Children.Add(cameraLabel);

            imageBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                Image = "atimage.png"
            };
            Grid.SetColumn(imageBtn, 1);
            Grid.SetRow(imageBtn, 0);
            attachmentGrid.Children.Add(imageBtn);

            var galleryLabel = new Label
            {
                Text = "Galeriden",
                TextColor = lightOrange,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = PrintFontFamily()
            };
            Grid.SetColumn(galleryLabel, 1);
            Grid.SetRow(galleryLabel, 1);
            attachmentGrid.Children.Add(galleryLabel);

            locationBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                Image = "atlocation.png"
            };
            Grid.SetColumn(locationBtn, 2);
            Grid.SetRow(locationBtn, 0);
            attachmentGrid.Children.Add(locationBtn);

            var locationLabel = new Label
            {
                Text = "Konum",
                TextColor = lightOrange,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = PrintFontFamily()
            };
            Grid.SetColumn(locationLabel, 2);
            Grid.SetRow(locationLabel, 1);
            attachmentGrid.Children.Add(locationLabel);

            atCloseBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                Image = "atclose.png"
            };
            Grid.SetColumn(atCloseBtn, 3);
            Grid.SetRow(atCloseBtn, 0);
            attachmentGrid.Children.Add(atCloseBtn);

            var cancelLabel = new Label
            {
                Text = "İptal",
                TextColor = lightOrange,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                FontFamily = PrintFontFamily()
            };
            Grid.SetColumn(cancelLabel, 3);
            Grid.SetRow(cancelLabel, 1);
            attachmentGrid.Children.Add(cancelLabel);

            attachmentPanel.Children.Add(attachmentGrid);
            root.Children.Add(attachmentPanel);

            // Input bar
            var inputPanel = new StackLayout { BackgroundColor = Color.White };
            var inputGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(inputGrid, 0);
            Grid.SetRow(inputGrid, 0);
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var buttonsPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(buttonsPanel, 0);
            Grid.SetRow(buttonsPanel, 0);

            attachmentBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                Margin = new Thickness(10, 2, 2, 2),
                BorderWidth = 0,
                Opacity = 1,
                Scale = 1,
                Image = "attachment.png"
            };
            buttonsPanel.Children.Add(attachmentBtn);

            microphoneBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                Margin = new Thickness(2, 2, 10, 2),
                BorderWidth = 0,
                Opacity = 1,
                Scale = 1,
                Image = "microphone.png"
            };
            buttonsPanel.Children.Add(microphoneBtn);
            inputGrid.Children.Add(buttonsPanel);

            selectedPanel = new StackLayout
            {
                Padding = new Thickness(10),
                Orientation = StackOrientation.Horizontal,
                IsVisible = false
            };
            Grid.SetColumn(selectedPanel, 1);
            Grid.SetRow(selectedPanel, 0);

            selectedAttachment = new Image
            {
                Source = "noimage.png",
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
            inputGrid.Children.Add(selectedPanel);

            msgInput = new CustomEditor
            {
                Keyboard = Keyboard.Chat,
                BackgroundColor = Color.Transparent,
                TextColor = lightOrange,
                Opacity = 1,
                Scale = 1
            };
            msgInput.FontSize = Device.GetNamedSize(NamedSize.Small, msgInput);
            msgInput.FontFamily = PrintFontFamily();
            Grid.SetColumn(msgInput, 1);
            Grid.SetRow(msgInput, 0);
            inputGrid.Children.Add(msgInput);

            sendBtn = new Button
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 2, 10, 2),
                BorderColor = Color.Transparent,
                Scale = 1,
                Opacity = 1,
                Image = "send.png"
            };
            Grid.SetColumn(sendBtn, 2);
            Grid.SetRow(sendBtn, 0);
            inputGrid.Children.Add(sendBtn);

            inputPanel.Children.Add(inputGrid);
            root.Children.Add(inputPanel);

            Content = root;
        }

    }
}
