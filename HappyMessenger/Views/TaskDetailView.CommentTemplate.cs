/*
 * Builds the visual tree for one comment row in the task detail page's list. The row is a cell
 * holding a padded stack, whose grid sets a round, bound image beside a nested grid of two bound
 * labels, with a thin divider below. The nested builder gets the enclosing parent chain through
 * its parentValues field. LoadDataTemplate then creates every element, binds them to the item's
 * Image, Title and Summary properties, applies a shared dynamic style and per-platform fonts, and
 * returns the cell. Every call makes new element objects and a new name scope, so each row gets
 * its own independent tree.
 */
namespace HappyMessenger.Views {
    using System.Reflection;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class TaskDetailView : global::Xamarin.Forms.TabbedPage, HappyMessengerLibrary.Interfaces.IRefreshable, HappyMessengerLibrary.Interfaces.IImageRefreshor {

        /// <summary>
        /// Holds the context that one template load needs. An instance must have parentValues
        /// assigned before LoadDataTemplate runs, because that method reads the array's Length
        /// without a check.
        /// </summary>
        private sealed class CommentRowBuilder {

            /// <summary>
            /// Holds the ancestors above the cell, innermost first. LoadDataTemplate places them
            /// after the five elements it creates, so converters and markup extensions can walk the
            /// full chain. A null array throws a NullReferenceException on the Length read. An
            /// empty array is accepted and leaves only the five local entries.
            /// </summary>
            internal object[] parentValues;

            internal TaskDetailView root;

            public CommentRowBuilder() {
            }

            /// <summary>
            /// Returns the cell typed as object, so callers that need ViewCell members must cast
            /// it. The method reads the fields and never writes them, so repeated calls on one
            /// builder produce independent rows. The steps run in order: declare, register names,
            /// configure each element, attach children bottom-up, then set the cell's View.
            /// </summary>
            internal object LoadDataTemplate() {
                // All elements are created up front so the parent arrays built later can refer to
                // ancestors before they are attached to each other.
                global::Xamarin.Forms.ColumnDefinition ImageColDef = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition NamesColDef = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.RowDefinition TextRowDef = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.Xaml.BindingExtension TaskDetailSummaryImageSource = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.OnPlatform<double> ImageWidthPlatform = new global::Xamarin.Forms.OnPlatform<double>();
                global::Xamarin.Forms.OnPlatform<double> ImageHeightPlatform = new global::Xamarin.Forms.OnPlatform<double>();
                global::ImageCircle.Forms.Plugin.Abstractions.CircleImage TaskDetailSummaryImage = new global::ImageCircle.Forms.Plugin.Abstractions.CircleImage();
                global::Xamarin.Forms.ColumnDefinition ColumnDefinition1 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.RowDefinition SummaryRowDef = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition RowDefinition1 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.Xaml.BindingExtension TaskTitle = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.DynamicResourceExtension TaskTitleStyle = new global::Xamarin.Forms.Xaml.DynamicResourceExtension();
                global::Xamarin.Forms.On TaskTitleFontForAndroid = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.On TaskTitleFontForiOS = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.OnPlatform<string> TaskTitleFontPlatform = new global::Xamarin.Forms.OnPlatform<string>();
                global::Xamarin.Forms.Label TaskDetailSummaryTitle = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Xaml.BindingExtension TaskSummary = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.DynamicResourceExtension TaskSummaryStyle = new global::Xamarin.Forms.Xaml.DynamicResourceExtension();
                global::Xamarin.Forms.On TaskSummaryFontForAndroid = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.On TaskSummaryFontForiOS = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.OnPlatform<string> TaskSummaryFontPlatform = new global::Xamarin.Forms.OnPlatform<string>();
                global::Xamarin.Forms.Label TaskSummaryLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Grid NameBlockGrid = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.BoxView Divider = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.Grid TaskSummaryGrid = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.StackLayout CommentStackLayout = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.ViewCell CommentCell = new global::Xamarin.Forms.ViewCell();
                // One scope is made per call and shared by every named element in this row. Two
                // rows built by the same builder therefore never see each other's names. Setting
                // the scope on each element lets a name lookup that starts from any of them find
                // the rest.
                global::Xamarin.Forms.Internals.NameScope tempNameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(CommentCell, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(CommentStackLayout, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TaskSummaryGrid, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(ImageColDef, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(NamesColDef, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TextRowDef, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TaskDetailSummaryImage, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(NameBlockGrid, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(ColumnDefinition1, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(SummaryRowDef, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(RowDefinition1, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TaskDetailSummaryTitle, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TaskSummaryLabel, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(Divider, tempNameScope);
                // The outer stack gets 5 units of padding on every side and fills horizontally, so
                // the white grid inside sits slightly inset within the cell.
                CommentStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(5d, 5d, 5d, 5d));
                CommentStackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                // The summary grid gets a white background (RGBA 1,1,1,1) and 10 units of padding.
                // The image column and the names column share whatever width is left inside that
                // padding.
                TaskSummaryGrid.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(1d, 1d, 1d, 1d));
                TaskSummaryGrid.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10d, 10d, 10d, 10d));
                // A fixed 60-unit image column sits beside a star column that takes the rest. For
                // example, in a 360-unit-wide cell, the stack padding leaves 350 and the grid
                // padding leaves 330. The image column keeps 60, and the star column gets the
                // remaining 270 less any column spacing.
                ImageColDef.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("60"));
                TaskSummaryGrid.ColumnDefinitions.Add(ImageColDef);
                NamesColDef.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
                TaskSummaryGrid.ColumnDefinitions.Add(NamesColDef);
                // The single auto row sizes to its tallest child, so the row grows with the label
                // text instead of having a fixed height.
                TextRowDef.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                TaskSummaryGrid.RowDefinitions.Add(TextRowDef);
                // A binding with no Source resolves against the cell's BindingContext, so each row
                // shows the Image property of its own list item. If the item lacks that property
                // or it is null, the image stays empty and nothing is thrown.
                TaskDetailSummaryImageSource.Path = "Image";
                // No service provider is passed because the binding extension only copies its Path
                // and settings into a new Binding object.
                global::Xamarin.Forms.BindingBase BindTaskDetailSummaryImageSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskDetailSummaryImageSource).ProvideValue(null);
                TaskDetailSummaryImage.SetBinding(Xamarin.Forms.Image.SourceProperty, BindTaskDetailSummaryImageSource);
                // Draws a light grey (0.8 per channel) ring, 1 unit thick, around the circular
                // image.
                TaskDetailSummaryImage.SetValue(ImageCircle.Forms.Plugin.Abstractions.CircleImage.BorderColorProperty, new global::Xamarin.Forms.Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1d));
                TaskDetailSummaryImage.SetValue(ImageCircle.Forms.Plugin.Abstractions.CircleImage.BorderThicknessProperty, 1f);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.ScaleProperty, 1.0);
                // Start alignment on both axes keeps the image at its requested size in the
                // top-left corner of its column instead of stretching it to the row height.
                // AspectFill then crops the picture to fill that square without distorting it.
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.Image.AspectProperty, global::Xamarin.Forms.Aspect.AspectFill);
                // The double cast below picks the value registered for the running platform: 60 on
                // iOS and Android, 75 on WinPhone. Width and height use identical values so the
                // circle is never drawn as an ellipse.
                ImageWidthPlatform.iOS = 60;
                ImageWidthPlatform.Android = 60;
                ImageWidthPlatform.WinPhone = 75;
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, (double)ImageWidthPlatform);
                ImageHeightPlatform.iOS = 60;
                ImageHeightPlatform.Android = 60;
                ImageHeightPlatform.WinPhone = 75;
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, (double)ImageHeightPlatform);
                // Grid.Row and Grid.Column are left unset on the image, so it takes the defaults
                // of row 0 and column 0, which is the fixed image column.
                TaskSummaryGrid.Children.Add(TaskDetailSummaryImage);
                // The nested name grid sits in column 1, the star column. It stacks the title
                // above the summary in two auto-height rows, inside its own white background and
                // 10-unit padding.
                NameBlockGrid.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(1d, 1d, 1d, 1d));
                NameBlockGrid.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10d, 10d, 10d, 10d));
                NameBlockGrid.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                NameBlockGrid.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                ColumnDefinition1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
                NameBlockGrid.ColumnDefinitions.Add(ColumnDefinition1);
                SummaryRowDef.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                NameBlockGrid.RowDefinitions.Add(SummaryRowDef);
                RowDefinition1.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                NameBlockGrid.RowDefinitions.Add(RowDefinition1);
                // The title label goes in the first row of the nested grid.
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                // The title text follows the item's Title property. Its dark grey colour (0.2 per
                // channel) is set locally, so it holds regardless of the style applied later.
                TaskTitle.Path = "Title";
                global::Xamarin.Forms.BindingBase BindTaskTitle = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskTitle).ProvideValue(null);
                TaskDetailSummaryTitle.SetBinding(global::Xamarin.Forms.Label.TextProperty, BindTaskTitle);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.20000000298023224, 0.20000000298023224, 0.20000000298023224, 1d));
                // Only the resource key is stored at this point. The style object itself is looked
                // up once the label is in a tree that holds resources.
                TaskTitleStyle.Key = "SubtitleStyle";
                // The named size "Micro" can be resolved only if the converter knows which element
                // it targets. So a service provider is assembled that exposes the target object
                // and property, this row's name scope, a type resolver for the XML prefixes, and
                // position info.
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskTitleFontService = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                
                int TaskTitleFontParentCount;
                // The parent array lays out the label and its four ancestors inside this row in
                // slots 0 to 4, innermost first, and the copied parentValues follow from slot 5.
                // For example, with three entries in parentValues the array has eight slots, and
                // those three land in slots 5, 6 and 7.
                object[] TaskTitleFontParents = new object[(TaskTitleFontParentCount = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, TaskTitleFontParents, 5, TaskTitleFontParentCount);
                TaskTitleFontParents[0] = TaskDetailSummaryTitle;
                TaskTitleFontParents[1] = NameBlockGrid;
                TaskTitleFontParents[2] = TaskSummaryGrid;
                TaskTitleFontParents[3] = CommentStackLayout;
                TaskTitleFontParents[4] = CommentCell;
                // The target provider treats slot 0 of the parent array, the title label, as the
                // target object and pairs it with FontSizeProperty as the target property.
                TaskTitleFontService.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(TaskTitleFontParents, global::Xamarin.Forms.Label.FontSizeProperty));
                TaskTitleFontService.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                // Maps the XML prefixes to their namespaces so the type resolver can turn prefixed
                // type names into types from this assembly or from the two image-circle libraries.
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskTitleFontServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskTitleFontServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskTitleFontServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskTitleFontServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskTitleFontServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskTitleFontService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskTitleFontServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                // The position info is consulted only when a conversion error is reported; it does
                // not change the converted value.
                TaskTitleFontService.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(478, 77)));
                // FontSizeConverter accepts a plain number string directly. A name such as "Micro"
                // is turned into a platform-specific size for the Label type, which it finds
                // through the target provider registered above.
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Micro", TaskTitleFontService));
                // The same service setup is built again here, but aimed at StyleProperty, because
                // this provider describes the target of the style rather than the font size.
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskTitleStyleService = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                
                int TaskTitleStyleParentCount;
                object[] TaskTitleStyleParents = new object[(TaskTitleStyleParentCount = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, TaskTitleStyleParents, 5, TaskTitleStyleParentCount);
                TaskTitleStyleParents[0] = TaskDetailSummaryTitle;
                TaskTitleStyleParents[1] = NameBlockGrid;
                TaskTitleStyleParents[2] = TaskSummaryGrid;
                TaskTitleStyleParents[3] = CommentStackLayout;
                TaskTitleStyleParents[4] = CommentCell;
                TaskTitleStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(TaskTitleStyleParents, global::Xamarin.Forms.VisualElement.StyleProperty));
                TaskTitleStyleService.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskTitleStyleServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskTitleStyleServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskTitleStyleServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskTitleStyleServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskTitleStyleServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskTitleStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskTitleStyleServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                TaskTitleStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(478, 137)));
                // ProvideValue only wraps the key "SubtitleStyle". SetDynamicResource then ties
                // the label's Style to that key. The style is fetched from resource dictionaries
                // up the element tree once the cell is attached, and it is reapplied if that entry
                // is replaced. Values set locally, such as TextColor and FontSize, take precedence
                // over style setters for the same properties.
                global::Xamarin.Forms.Internals.DynamicResource TaskTitleStyleResource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)TaskTitleStyle).ProvideValue(TaskTitleStyleService);
                ((global::Xamarin.Forms.Internals.IDynamicResourceHandler)TaskDetailSummaryTitle).SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, TaskTitleStyleResource.Key);
                // The font family differs per platform: on Android the value names a font file
                // with the family after '#', and on iOS it is a bare family name. The string cast
                // below selects the On entry whose Platform list contains the running platform's
                // name.
                System.Collections.Generic.List<string> TaskTitleAndroidPlatforms = new System.Collections.Generic.List<string>(1);
                TaskTitleAndroidPlatforms.Add("Android");
                TaskTitleFontForAndroid.Platform = TaskTitleAndroidPlatforms;
                TaskTitleFontForAndroid.Value = "segoeprb.ttf#Segoe Print";
                TaskTitleFontPlatform.Platforms.Add(TaskTitleFontForAndroid);
                System.Collections.Generic.List<string> TaskTitleiOSPlatforms = new System.Collections.Generic.List<string>(1);
                TaskTitleiOSPlatforms.Add("iOS");
                TaskTitleFontForiOS.Platform = TaskTitleiOSPlatforms;
                TaskTitleFontForiOS.Value = "Segoe Print";
                TaskTitleFontPlatform.Platforms.Add(TaskTitleFontForiOS);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, (string)TaskTitleFontPlatform);
                // The title is added to the nested grid only after all of its properties, bindings
                // and dynamic resources are in place.
                NameBlockGrid.Children.Add(TaskDetailSummaryTitle);
                // The summary label goes in row 1 of the nested grid, directly below the title in
                // row 0.
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                // FontTypeConverter turns "10" into a Font of size 10. Here the size is set
                // through the Font property rather than through FontSize as on the title.
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Label.FontProperty, new global::Xamarin.Forms.FontTypeConverter().ConvertFromInvariantString("10"));
                // The summary text follows the item's Summary property, resolved against the same
                // BindingContext as the image and the title.
                TaskSummary.Path = "Summary";
                global::Xamarin.Forms.BindingBase BindTaskSummaryLabel = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskSummary).ProvideValue(null);
                TaskSummaryLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, BindTaskSummaryLabel);
                // The summary uses the same key as the title, so both labels pick up a changed
                // resource entry together.
                TaskSummaryStyle.Key = "SubtitleStyle";
                // A separate provider is built because slot 0 of the parent array must now be the
                // summary label. The ancestor slots 1 to 4 and the copied parentValues stay
                // identical to the title's.
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskSummaryStyleService = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                
                int TaskSummaryStyleParentCount;
                object[] TaskSummaryStyleParents = new object[(TaskSummaryStyleParentCount = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, TaskSummaryStyleParents, 5, TaskSummaryStyleParentCount);
                TaskSummaryStyleParents[0] = TaskSummaryLabel;
                TaskSummaryStyleParents[1] = NameBlockGrid;
                TaskSummaryStyleParents[2] = TaskSummaryGrid;
                TaskSummaryStyleParents[3] = CommentStackLayout;
                TaskSummaryStyleParents[4] = CommentCell;
                TaskSummaryStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(TaskSummaryStyleParents, global::Xamarin.Forms.VisualElement.StyleProperty));
                TaskSummaryStyleService.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskSummaryStyleServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskSummaryStyleServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskSummaryStyleServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskSummaryStyleServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskSummaryStyleServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskSummaryStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskSummaryStyleServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                TaskSummaryStyleService.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(486, 112)));
                global::Xamarin.Forms.Internals.DynamicResource TaskSummaryStyleResource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)TaskSummaryStyle).ProvideValue(TaskSummaryStyleService);
                ((global::Xamarin.Forms.Internals.IDynamicResourceHandler)TaskSummaryLabel).SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, TaskSummaryStyleResource.Key);
                // The summary gets the same per-platform font choice as the title, chosen by the
                // string cast further down.
                System.Collections.Generic.List<string> TaskSummaryAndroidPlatforms = new System.Collections.Generic.List<string>(1);
                TaskSummaryAndroidPlatforms.Add("Android");
                TaskSummaryFontForAndroid.Platform = TaskSummaryAndroidPlatforms;
                TaskSummaryFontForAndroid.Value = "segoeprb.ttf#Segoe Print";
                TaskSummaryFontPlatform.Platforms.Add(TaskSummaryFontForAndroid);
                System.Collections.Generic.List<string> TaskSummaryiOSPlatforms = new System.Collections.Generic.List<string>(1);
                TaskSummaryiOSPlatforms.Add("iOS");
                TaskSummaryFontForiOS.Platform = TaskSummaryiOSPlatforms;
                TaskSummaryFontForiOS.Value = "Segoe Print";
                TaskSummaryFontPlatform.Platforms.Add(TaskSummaryFontForiOS);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, (string)TaskSummaryFontPlatform);
                NameBlockGrid.Children.Add(TaskSummaryLabel);
                // The nested grid joins the outer grid only after both labels have been added to
                // it.
                TaskSummaryGrid.Children.Add(NameBlockGrid);
                // The divider is a 1-unit-high light grey line (0.937 per channel) that fills
                // horizontally. It is placed in row 1, column 1 of the outer grid, below the name
                // block.
                Divider.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.9372549057006836, 0.9372549057006836, 0.9372549057006836, 1d));
                Divider.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
                Divider.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                Divider.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                Divider.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                TaskSummaryGrid.Children.Add(Divider);
                // Assembly finishes from the inside out: the outer grid goes into the stack, and
                // the stack becomes the cell's View.
                CommentStackLayout.Children.Add(TaskSummaryGrid);
                CommentCell.View = CommentStackLayout;
                // The new cell is returned without being cached, so each call yields a separate
                // element tree with its own name scope.
                return CommentCell;
            }
        }
    }
}
