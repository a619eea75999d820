using Xamarin.Forms;
using HappyMessengerLibrary.Interfaces;
using ImageCircle.Forms.Plugin.Abstractions;

namespace HappyMessenger.Views
{
    public partial class TaskDetailView: TabbedPage, IRefreshable, IImageRefreshor
    {
        #region Templates

        private static DataTemplate CreateTaskTemplate()
        {
            DataTemplate template = new DataTemplate(() =>
            {
                Grid container = new Grid()
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(10),
                    RowSpacing = 0
                };

                container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Absolute) });
                container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
                container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });

                CircleImage image = new CircleImage()
                {
                    BorderColor = Color.FromRgb(239, 239, 239),
                    BorderThickness = 1,
                    Scale = 1,
                    Aspect = Aspect.AspectFill,
                    WidthRequest = new OnPlatform<double>()
                    {
                        iOS = 60,
                        Android = 50,
                        WinPhone = 75,
                    },
                    HeightRequest = new OnPlatform<double>()
                    {
                        iOS = 50,
                        Android = 50,
                        WinPhone = 75,
                    },
                };
                image.SetBinding(Image.SourceProperty, new Binding("Image"));

                Grid result = new Grid()
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(5, 1, 5, 1),
                    RowSpacing = 0
                };
                Grid.SetColumn(result, 1);
                Grid.SetRow(result, 0);
                Grid.SetRowSpan(result, 2);

                result.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                result.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                result.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                result.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                Label label1 = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Small).WithAttributes(FontAttributes.Bold),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(label1, 0);
                Grid.SetColumn(label1, 0);
                Grid.SetColumnSpan(label1, 2);
                label1.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                label1.SetBinding(Label.TextProperty, new Binding("Title"));
                label1.TextColor = new Color(0.2, 0.2, 0.2, 1.0);

                Label label2 = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Micro),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(label2, 1);
                Grid.SetColumn(label2, 0);
                label2.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                label2.SetBinding(Label.TextProperty, new Binding("Summary"));
                label2.SetBinding(Label.TextColorProperty, new Binding("LateColor"));

                Label label3 = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Micro),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(label3, 0);
                Grid.SetColumn(label3, 1);
                label3.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                label3.SetBinding(Label.TextProperty, new Binding("Date"));
                label3.TextColor = new Color(0.4, 0.4, 0.4, 1.0);

                result.Children.Add(label1);
                result.Children.Add(label2);
                result.Children.Add(label3);

                BoxView separator = new BoxView()
                {
                    BackgroundColor = Color.FromRgb(239, 239, 239),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumn(separator, 1);

                container.Children.Add(image);
                container.Children.Add(result);
                container.Children.Add(separator);

                StackLayout assembly = new StackLayout()
                {
                    Padding = new Thickness(0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { container },
                };
                return new ViewCell
                {
                    View = assembly,
                };
            });
            return template;
        }

        #endregion
    }
}
