/*
 * Builds the list-cell template for tasks on this tabbed detail page. Each cell is a grid with a
 * circular image on the left and a text block on the right. The text block shows the title, date
 * and summary, bound to properties of the row's item, with a one-unit separator line underneath.
 * The template's factory runs once per cell, so every cell gets its own fresh set of views, and
 * all bindings resolve against that cell's BindingContext.
 */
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
            // The lambda builds a new ViewCell on each call, so no view instances are shared
            // between rows.
            return new DataTemplate(() =>
            {
                Grid container = new Grid()
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(10),
                    RowSpacing = 0
                };

                // Column 0 is fixed at 60 units for the image and column 1 takes the remaining
                // width. Row 0 is 60 units and row 1 is a 1-unit row for the separator. With a
                // padding of 10 and no row spacing, the content is 10+60+1+10 = 81 units tall.
                container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Absolute) });
                container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
                container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });

                // The image has no Grid.SetRow or SetColumn call, so it takes the defaults of row
                // 0 and column 0. On iOS the requested width (60) and height (50) differ, while
                // Android and Windows Phone request squares. AspectFill fills whatever bounds the
                // image gets and crops the overflow.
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

                Grid textGrid = new Grid()
                {
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(5, 1, 5, 1),
                    RowSpacing = 0
                };
                Grid.SetColumn(textGrid, 1);
                Grid.SetRow(textGrid, 0);
                // Spanning both rows lets the text use the 1-unit separator row too. The separator
                // is added to the container later, so it is drawn over the text there.
                Grid.SetRowSpan(textGrid, 2);

                textGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                textGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                textGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                textGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                Label titleLabel = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Small).WithAttributes(FontAttributes.Bold),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                // The title spans both columns while the date also sits in row 0, column 1. A long
                // title can therefore run under the date, which is added later and drawn on top.
                Grid.SetColumnSpan(titleLabel, 2);
                // This is a dynamic resource, so the style follows later changes to the resource
                // dictionary. If the key is absent, no style is applied.
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.TextColor = new Color(0.2, 0.2, 0.2, 1.0);

                Label summaryLabel = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Micro),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(summaryLabel, 1);
                Grid.SetColumn(summaryLabel, 0);
                summaryLabel.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                summaryLabel.SetBinding(Label.TextProperty, new Binding("Summary"));
                // The summary's color comes from the item's LateColor property, unlike the fixed
                // colors of the title and date.
                summaryLabel.SetBinding(Label.TextColorProperty, new Binding("LateColor"));

                Label dateLabel = new Label()
                {
                    Font = Font.SystemFontOfSize(NamedSize.Micro),
                    FontFamily = new OnPlatform<string>()
                    {
                        Android = "segoeprb.ttf#Segoe Print",
                        iOS = "Segoe Print",
                    },
                };
                Grid.SetRow(dateLabel, 0);
                Grid.SetColumn(dateLabel, 1);
                dateLabel.SetDynamicResource(VisualElement.StyleProperty, "SubtitleStyle");
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date"));
                dateLabel.TextColor = new Color(0.4, 0.4, 0.4, 1.0);

                textGrid.Children.Add(titleLabel);
                textGrid.Children.Add(summaryLabel);
                textGrid.Children.Add(dateLabel);

                BoxView separator = new BoxView()
                {
                    BackgroundColor = Color.FromRgb(239, 239, 239),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                Grid.SetRow(separator, 1);
                // Placing the separator in column 1 starts the line at the text, not under the
                // image.
                Grid.SetColumn(separator, 1);

                container.Children.Add(image);
                container.Children.Add(textGrid);
                container.Children.Add(separator);

                StackLayout cellLayout = new StackLayout()
                {
                    Padding = new Thickness(0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { container },
                };
                // ViewCell takes a single View, so the grid is wrapped in a StackLayout that fills
                // the row's width.
                return new ViewCell
                {
                    View = cellLayout,
                };
            });
        }

        #endregion
    }
}
