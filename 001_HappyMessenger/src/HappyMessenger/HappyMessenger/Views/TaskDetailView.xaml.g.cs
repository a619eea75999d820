namespace HappyMessenger.Views {
    using System.Reflection;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class TaskDetailView : global::Xamarin.Forms.TabbedPage, HappyMessengerLibrary.Interfaces.IRefreshable, HappyMessengerLibrary.Interfaces.IImageRefreshor {

        private sealed class CommentRowBuilder {

            internal object[] parentValues;

            internal TaskDetailView root;

            public CommentRowBuilder() {
            }

            internal object LoadDataTemplate() {
                global::Xamarin.Forms.ColumnDefinition LabelColDef = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.ColumnDefinition NamesColDef = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.RowDefinition TextRowDef = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.Xaml.BindingExtension TaskDetailSummaryImageSource = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.OnPlatform<double> OnPlatForm2 = new global::Xamarin.Forms.OnPlatform<double>();
                global::Xamarin.Forms.OnPlatform<double> OnPlatForm = new global::Xamarin.Forms.OnPlatform<double>();
                global::ImageCircle.Forms.Plugin.Abstractions.CircleImage TaskDetailSummaryImage = new global::ImageCircle.Forms.Plugin.Abstractions.CircleImage();
                global::Xamarin.Forms.ColumnDefinition ColumnDefinition1 = new global::Xamarin.Forms.ColumnDefinition();
                global::Xamarin.Forms.RowDefinition SummaryRowDef = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.RowDefinition RowDefinition1 = new global::Xamarin.Forms.RowDefinition();
                global::Xamarin.Forms.Xaml.BindingExtension TaskTitle = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.DynamicResourceExtension TaskTitleStyle = new global::Xamarin.Forms.Xaml.DynamicResourceExtension();
                global::Xamarin.Forms.On ImOn = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.On on2 = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.OnPlatform<string> TaskTitleFontPlatform = new global::Xamarin.Forms.OnPlatform<string>();
                global::Xamarin.Forms.Label TaskDetailSummaryTitle = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Xaml.BindingExtension TaskSummary = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.DynamicResourceExtension dynamicResourceExtension = new global::Xamarin.Forms.Xaml.DynamicResourceExtension();
                global::Xamarin.Forms.On onElement = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.On on = new global::Xamarin.Forms.On();
                global::Xamarin.Forms.OnPlatform<string> TaskSummaryFontPlatform = new global::Xamarin.Forms.OnPlatform<string>();
                global::Xamarin.Forms.Label TaskSummaryLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Grid NameBlockGrid = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.BoxView Divider = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.Grid TaskSummaryGrid = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.StackLayout LocationDetailStackLayout = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.ViewCell LocationDetailCell = new global::Xamarin.Forms.ViewCell();
                global::Xamarin.Forms.Internals.NameScope tempNameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(LocationDetailCell, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(LocationDetailStackLayout, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(TaskSummaryGrid, tempNameScope);
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(LabelColDef, tempNameScope);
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
                LocationDetailStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(5d, 5d, 5d, 5d));
                LocationDetailStackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                TaskSummaryGrid.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(1d, 1d, 1d, 1d));
                TaskSummaryGrid.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(10d, 10d, 10d, 10d));
                LabelColDef.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("60"));
                TaskSummaryGrid.ColumnDefinitions.Add(LabelColDef);
                NamesColDef.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*"));
                TaskSummaryGrid.ColumnDefinitions.Add(NamesColDef);
                TextRowDef.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto"));
                TaskSummaryGrid.RowDefinitions.Add(TextRowDef);
                TaskDetailSummaryImageSource.Path = "Image";
                global::Xamarin.Forms.BindingBase BindTaskDetailSummaryImageSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskDetailSummaryImageSource).ProvideValue(null);
                TaskDetailSummaryImage.SetBinding(Xamarin.Forms.Image.SourceProperty, BindTaskDetailSummaryImageSource);
                TaskDetailSummaryImage.SetValue(ImageCircle.Forms.Plugin.Abstractions.CircleImage.BorderColorProperty, new global::Xamarin.Forms.Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1d));
                TaskDetailSummaryImage.SetValue(ImageCircle.Forms.Plugin.Abstractions.CircleImage.BorderThicknessProperty, 1f);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.ScaleProperty, 1.0);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.Image.AspectProperty, global::Xamarin.Forms.Aspect.AspectFill);
                OnPlatForm2.iOS = 60;
                OnPlatForm2.Android = 60;
                OnPlatForm2.WinPhone = 75;
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, (double)OnPlatForm2);
                OnPlatForm.iOS = 60;
                OnPlatForm.Android = 60;
                OnPlatForm.WinPhone = 75;
                TaskDetailSummaryImage.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, (double)OnPlatForm);
                TaskSummaryGrid.Children.Add(TaskDetailSummaryImage);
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
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                TaskTitle.Path = "Title";
                global::Xamarin.Forms.BindingBase BindTaskTitle = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskTitle).ProvideValue(null);
                TaskDetailSummaryTitle.SetBinding(global::Xamarin.Forms.Label.TextProperty, BindTaskTitle);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Color(0.20000000298023224, 0.20000000298023224, 0.20000000298023224, 1d));
                TaskTitleStyle.Key = "SubtitleStyle";
                global::Xamarin.Forms.Xaml.DynamicResourceExtension TaskTitleStyleEx = TaskTitleStyle;
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sperf = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sp = sperf;
                
                int Lentemp2;
                object[] varpv2 = new object[(Lentemp2 = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, varpv2, 5, Lentemp2);
                varpv2[0] = TaskDetailSummaryTitle;
                varpv2[1] = NameBlockGrid;
                varpv2[2] = TaskSummaryGrid;
                varpv2[3] = LocationDetailStackLayout;
                varpv2[4] = LocationDetailCell;
                sp.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(varpv2, global::Xamarin.Forms.Label.FontSizeProperty));
                sperf.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskTitleFontService = sperf;
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskTitleFontServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskTitleFontServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskTitleFontServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskTitleFontServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskTitleFontServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskTitleFontService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskTitleFontServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                sperf.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(478, 77)));
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Micro", TaskTitleFontService));
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sperf2 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sp2 = sperf2;
                
                int Lentemp3;
                object[] varpv3 = new object[(Lentemp3 = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, varpv3, 5, Lentemp3);
                varpv3[0] = TaskDetailSummaryTitle;
                varpv3[1] = NameBlockGrid;
                varpv3[2] = TaskSummaryGrid;
                varpv3[3] = LocationDetailStackLayout;
                varpv3[4] = LocationDetailCell;
                sp2.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(varpv3, global::Xamarin.Forms.VisualElement.StyleProperty));
                sperf2.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskSummaryFontService = sperf2;
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskSummaryFontServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskSummaryFontServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskSummaryFontServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskSummaryFontServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskSummaryFontServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskSummaryFontService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskSummaryFontServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                sperf2.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(478, 137)));
                global::Xamarin.Forms.Internals.DynamicResource valueFromExtension = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)TaskTitleStyleEx).ProvideValue(TaskSummaryFontService);
                ((global::Xamarin.Forms.Internals.IDynamicResourceHandler)TaskDetailSummaryTitle).SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, valueFromExtension.Key);
                global::Xamarin.Forms.On on3 = ImOn;
                System.Collections.Generic.List<string> List1 = new System.Collections.Generic.List<string>(1);
                List1.Add("Android");
                on3.Platform = List1;
                ImOn.Value = "segoeprb.ttf#Segoe Print";
                TaskTitleFontPlatform.Platforms.Add(ImOn);
                global::Xamarin.Forms.On on4 = on2;
                System.Collections.Generic.List<string> List2 = new System.Collections.Generic.List<string>(1);
                List2.Add("iOS");
                on4.Platform = List2;
                on2.Value = "Segoe Print";
                TaskTitleFontPlatform.Platforms.Add(on2);
                TaskDetailSummaryTitle.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, (string)TaskTitleFontPlatform);
                NameBlockGrid.Children.Add(TaskDetailSummaryTitle);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Label.FontProperty, new global::Xamarin.Forms.FontTypeConverter().ConvertFromInvariantString("10"));
                TaskSummary.Path = "Summary";
                global::Xamarin.Forms.BindingBase BindTaskSummaryLabel = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)TaskSummary).ProvideValue(null);
                TaskSummaryLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, BindTaskSummaryLabel);
                dynamicResourceExtension.Key = "SubtitleStyle";
                global::Xamarin.Forms.Xaml.DynamicResourceExtension TaskDescriptionDynamicResourceExtension = dynamicResourceExtension;
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sperf3 = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider sp3 = sperf3;
                
                int Lentemp4;
                object[] varpv4 = new object[(Lentemp4 = this.parentValues.Length) + 5];
                System.Array.Copy(this.parentValues, 0, varpv4, 5, Lentemp4);
                varpv4[0] = TaskSummaryLabel;
                varpv4[1] = NameBlockGrid;
                varpv4[2] = TaskSummaryGrid;
                varpv4[3] = LocationDetailStackLayout;
                varpv4[4] = LocationDetailCell;
                sp3.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(varpv4, global::Xamarin.Forms.VisualElement.StyleProperty));
                sperf3.Add(typeof(global::Xamarin.Forms.Xaml.Internals.INameScopeProvider), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider() {NameScope = tempNameScope});
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider TaskSummartDescpFontService = sperf3;
                global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver TaskSummartDescpFontServiceResolve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                TaskSummartDescpFontServiceResolve.Add("", "http://xamarin.com/schemas/2014/forms");
                TaskSummartDescpFontServiceResolve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                TaskSummartDescpFontServiceResolve.Add("controls", "clr-namespace:CachedImageCircle.Forms.Plugin.Abstractions;assembly=CachedImageCircle.Fo" +
                        "rms.Plugin.Abstractions");
                TaskSummartDescpFontServiceResolve.Add("controlsnocache", "clr-namespace:ImageCircle.Forms.Plugin.Abstractions;assembly=ImageCircle.Forms.Plug" +
                        "in.Abstractions");
                TaskSummartDescpFontService.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(TaskSummartDescpFontServiceResolve, typeof(CommentRowBuilder).GetTypeInfo().Assembly));
                sperf3.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(486, 112)));
                global::Xamarin.Forms.Internals.DynamicResource TaskSummaryValueFromDynamicExtension = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)TaskDescriptionDynamicResourceExtension).ProvideValue(TaskSummartDescpFontService);
                ((global::Xamarin.Forms.Internals.IDynamicResourceHandler)TaskSummaryLabel).SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, TaskSummaryValueFromDynamicExtension.Key);
                global::Xamarin.Forms.On TaskSummary_FontForAndroid = onElement;
                System.Collections.Generic.List<string> List3 = new System.Collections.Generic.List<string>(1);
                List3.Add("Android");
                TaskSummary_FontForAndroid.Platform = List3;
                onElement.Value = "segoeprb.ttf#Segoe Print";
                TaskSummaryFontPlatform.Platforms.Add(onElement);
                global::Xamarin.Forms.On TaskSummary_FontForiOS = on;
                System.Collections.Generic.List<string> List4 = new System.Collections.Generic.List<string>(1);
                List4.Add("iOS");
                TaskSummary_FontForiOS.Platform = List4;
                on.Value = "Segoe Print";
                TaskSummaryFontPlatform.Platforms.Add(on);
                TaskSummaryLabel.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, (string)TaskSummaryFontPlatform);
                NameBlockGrid.Children.Add(TaskSummaryLabel);
                TaskSummaryGrid.Children.Add(NameBlockGrid);
                Divider.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.9372549057006836, 0.9372549057006836, 0.9372549057006836, 1d));
                Divider.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
                Divider.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                Divider.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                Divider.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                TaskSummaryGrid.Children.Add(Divider);
                LocationDetailStackLayout.Children.Add(TaskSummaryGrid);
                LocationDetailCell.View = LocationDetailStackLayout;
                return LocationDetailCell;
            }
        }
    }
}
