// Stand-in for Xamarin.Forms: visual elements, layouts, controls, list view and cells, gestures, animations (no drawing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using BP = Xamarin.Forms.BindableProperty;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        public static readonly BP BackgroundColorProperty = BP.Of<VisualElement>("BackgroundColor", typeof(Color), Color.Default);
        public static readonly BP IsVisibleProperty = BP.Of<VisualElement>("IsVisible", typeof(bool), true);
        public static readonly BP IsEnabledProperty = BP.Of<VisualElement>("IsEnabled", typeof(bool), true);
        public static readonly BP OpacityProperty = BP.Of<VisualElement>("Opacity", typeof(double), 1.0);
        public static readonly BP ScaleProperty = BP.Of<VisualElement>("Scale", typeof(double), 1.0);
        public static readonly BP WidthRequestProperty = BP.Of<VisualElement>("WidthRequest", typeof(double), -1.0);
        public static readonly BP HeightRequestProperty = BP.Of<VisualElement>("HeightRequest", typeof(double), -1.0);
        public static readonly BP StyleProperty = BP.Of<VisualElement>("Style", typeof(Style));

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        /// <summary>
        /// TranslationX through Rotation are plain properties in this stub, with no XxxProperty
        /// fields. BindableProperty.Find therefore cannot reach them, so they cannot be bound. In
        /// Xamarin.Forms they are bindable properties.
        /// </summary>
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public double AnchorX { get; set; } = 0.5;
        public double AnchorY { get; set; } = 0.5;
        public double Rotation { get; set; }
        /// <summary>
        /// Width and Height echo the requests, so they read -1 when nothing was requested. In
        /// Xamarin.Forms they are read-only values set by the layout pass.
        /// </summary>
        public double Width => WidthRequest;
        public double Height => HeightRequest;

        ResourceDictionary resources;
        public ResourceDictionary Resources { get => resources ??= new ResourceDictionary(); set => resources = value; }
        internal ResourceDictionary ResourcesOrNull => resources;

        INavigation navigation;
        public INavigation Navigation => navigation ??= new NavigationProxy(this);

        bool focused;
        public event EventHandler<FocusEventArgs> Focused;

        public bool Focus()
        {
            if (!focused) { focused = true; Focused?.Invoke(this, new FocusEventArgs()); }
            return true;
        }

        /// <summary>
        /// Only clears the flag. Xamarin.Forms also has an Unfocused event for losing focus, which
        /// this stub lacks.
        /// </summary>
        public void Unfocus() => focused = false;

        // Nothing is measured here: sizes are the requested ones.
        protected void InvalidateMeasure() { }
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(WidthRequest, HeightRequest));
    }

    public class View : VisualElement
    {
        public static readonly BP HorizontalOptionsProperty = BP.Of<View>("HorizontalOptions", typeof(LayoutOptions), LayoutOptions.Fill);
        public static readonly BP VerticalOptionsProperty = BP.Of<View>("VerticalOptions", typeof(LayoutOptions), LayoutOptions.Fill);
        public static readonly BP MarginProperty = BP.Of<View>("Margin", typeof(Thickness));

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        ElementCollection<IGestureRecognizer> gestures;
        public IList<IGestureRecognizer> GestureRecognizers => gestures ??= new ElementCollection<IGestureRecognizer>(this);
    }

    public abstract class Layout : View
    {
        public static readonly BP PaddingProperty = BP.Of<Layout>("Padding", typeof(Thickness));
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        internal static void Adopt(Element owner, object oldChild, object newChild)
        {
            if (oldChild is Element o && o.Parent == owner) o.Parent = null;
            if (newChild is Element n) n.Parent = owner;
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        ElementCollection<T> children;
        public IList<T> Children => children ??= NewChildren();
        internal virtual ElementCollection<T> NewChildren() => new ElementCollection<T>(this);
        internal override IEnumerable<Element> LogicalChildren => Children.Cast<Element>();
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
    }

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
    }

    public sealed class RowDefinitionCollection : ObservableCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : ObservableCollection<ColumnDefinition> { }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BP HeightProperty = BP.Of<RowDefinition>("Height", typeof(GridLength), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BP WidthProperty = BP.Of<ColumnDefinition>("Width", typeof(GridLength), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class Grid : Layout<View>
    {
        public static readonly BP RowProperty = BP.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BP ColumnProperty = BP.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BP RowSpanProperty = BP.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BP ColumnSpanProperty = BP.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);

        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;
        public new IGridList<View> Children => (IGridList<View>)base.Children;
        internal override ElementCollection<View> NewChildren() => new GridList(this);

        sealed class GridList : ElementCollection<View>, IGridList<View>
        {
            internal GridList(Element owner) : base(owner) { }
            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);
            /// <summary>
            /// No argument checks here. Xamarin.Forms throws ArgumentOutOfRangeException for a
            /// negative left or top, and when right is not past left or bottom is not past top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top);
                SetColumnSpan(view, right - left); SetRowSpan(view, bottom - top);
                Add(view);
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BP ContentProperty = BP.Of<ContentView>("Content", typeof(View), changed: (o, a, b) => Adopt(o, a, b));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class Frame : ContentView
    {
        public Color OutlineColor { get; set; } = Color.Default;
        public float CornerRadius { get; set; } = -1;
        public bool HasShadow { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BP ContentProperty = BP.Of<ScrollView>("Content", typeof(View), changed: (o, a, b) => Adopt(o, a, b));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get; set; }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class BoxView : View
    {
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BP TextProperty = BP.Of<Label>("Text", typeof(string));
        public static readonly BP TextColorProperty = BP.Of<Label>("TextColor", typeof(Color), Color.Default);
        public static readonly BP FontSizeProperty = BP.Of<Label>("FontSize", typeof(double), Device.GetNamedSize(NamedSize.Default, typeof(Label)));
        public static readonly BP FontFamilyProperty = BP.Of<Label>("FontFamily", typeof(string));
        public static readonly BP FontAttributesProperty = BP.Of<Label>("FontAttributes", typeof(FontAttributes));
        public static readonly BP FontProperty = BP.Of<Label>("Font", typeof(Font), changed: (l, o, n) =>
        {
            var f = (Font)n;
            if (f.FontSize > 0) l.FontSize = f.FontSize;
            if (f.FontFamily != null) l.FontFamily = f.FontFamily;
            l.FontAttributes = f.FontAttributes;
        });

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public static readonly BP TextProperty = BP.Of<Button>("Text", typeof(string));
        public static readonly BP ImageProperty = BP.Of<Button>("Image", typeof(FileImageSource));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FileImageSource Image { get => (FileImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public Color TextColor { get; set; } = Color.Default;
        public Color BorderColor { get; set; } = Color.Default;
        public double BorderWidth { get; set; } = -1;
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Default, typeof(Button));
        public string FontFamily { get; set; }

        public event EventHandler Clicked;

        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class InputView : View
    {
        public Keyboard Keyboard { get; set; } = Keyboard.Default;
    }

    public class Entry : InputView
    {
        public static readonly BP TextProperty = BP.Of<Entry>("Text", typeof(string), null, BindingMode.TwoWay);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get; set; }
        public Color PlaceholderColor { get; set; } = Color.Default;
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Default, typeof(Entry));
        public string FontFamily { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public event EventHandler Completed;
        internal void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Editor : InputView
    {
        public static readonly BP TextProperty = BP.Of<Editor>("Text", typeof(string), null, BindingMode.TwoWay,
            (e, o, n) => e.TextChanged?.Invoke(e, new TextChangedEventArgs()));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Default, typeof(Editor));
        public string FontFamily { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class SearchBar : View
    {
        public static readonly BP TextProperty = BP.Of<SearchBar>("Text", typeof(string), null, BindingMode.TwoWay);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get; set; }
        public Color TextColor { get; set; } = Color.Default;
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Default, typeof(SearchBar));
        public string FontFamily { get; set; }
    }

    public class Switch : View
    {
        public static readonly BP IsToggledProperty = BP.Of<Switch>("IsToggled", typeof(bool), false, BindingMode.TwoWay);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    }

    public class Slider : View
    {
        public static readonly BP ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(Slider), 0.0, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Min(((Slider)b).Maximum, Math.Max(((Slider)b).Minimum, (double)v)),
            propertyChanged: (b, o, n) => ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)n)));
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        /// <summary>
        /// These are plain properties in this stub. Changing Minimum or Maximum neither checks that
        /// Minimum stays below Maximum nor re-clamps Value, both of which Xamarin.Forms does.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class Picker : View
    {
        public static readonly BP ItemsSourceProperty = BP.Of<Picker>("ItemsSource", typeof(IList), changed: (p, o, n) =>
        {
            int i = Math.Min(p.SelectedIndex, p.Count - 1);
            p.SelectedItem = p.At(i);
            p.SelectedIndex = i;
        });
        /// <summary>
        /// There is no SelectedIndexChanged event in this stub. Xamarin.Forms' Picker raises one
        /// when the index changes.
        /// </summary>
        public static readonly BP SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Min(((Picker)b).Count - 1, Math.Max(-1, (int)v)),
            propertyChanged: (b, o, n) =>
            {
                var p = (Picker)b;
                int i = (int)n;
                p.SelectedItem = p.At(i);
            });
        public static readonly BP SelectedItemProperty = BP.Of<Picker>("SelectedItem", typeof(object), null, BindingMode.TwoWay,
            (p, o, n) => p.SelectedIndex = p.ItemsSource != null ? p.ItemsSource.IndexOf(n) : p.Items.IndexOf(n as string));

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IList<string> Items { get; } = new ObservableCollection<string>();
        public BindingBase ItemDisplayBinding { get; set; }
        public string Title { get; set; }
        public Color TextColor { get; set; } = Color.Default;

        int Count => ItemsSource?.Count ?? Items.Count;
        object At(int i) => i < 0 ? null : ItemsSource != null ? ItemsSource[i] : Items[i];

        internal string Display(object item)
            => ItemDisplayBinding is Binding b ? Binding.Eval(item, b.Path)?.ToString() : item?.ToString();
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Coercion only drops the time of day here. Xamarin.Forms also has MinimumDate,
        /// MaximumDate and a DateSelected event, none of which exist in this stub.
        /// </summary>
        public static readonly BP DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
            coerceValue: (b, v) => ((DateTime)v).Date);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public Color TextColor { get; set; } = Color.Default;
    }

    public class TimePicker : View
    {
        /// <summary>
        /// No validation in this stub. Xamarin.Forms rejects a Time that is negative or of 24 hours
        /// or more, and SetValue then throws ArgumentException.
        /// </summary>
        public static readonly BP TimeProperty = BP.Of<TimePicker>("Time", typeof(TimeSpan), null, BindingMode.TwoWay);
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public Color TextColor { get; set; } = Color.Default;
    }

    public class Image : View
    {
        public static readonly BP SourceProperty = BP.Of<Image>("Source", typeof(ImageSource));
        public static readonly BP AspectProperty = BP.Of<Image>("Aspect", typeof(Aspect));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public abstract class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View { get => view; set { Layout.Adopt(this, view, value); view = value; } }
        internal override IEnumerable<Element> LogicalChildren => view == null ? Enumerable.Empty<Element>() : new Element[] { view };
    }

    // One cell per item, made from ItemTemplate (or the DataTemplateSelector) with the item as BindingContext.
    public class ListView : View
    {
        public static readonly BP ItemsSourceProperty = BP.Of<ListView>("ItemsSource", typeof(IEnumerable), changed: (l, o, n) =>
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= l.OnCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += l.OnCollectionChanged;
            l.Rebuild();
        });
        public static readonly BP ItemTemplateProperty = BP.Of<ListView>("ItemTemplate", typeof(DataTemplate), changed: (l, o, n) => l.Rebuild(true));
        public static readonly BP SelectedItemProperty = BP.Of<ListView>("SelectedItem", typeof(object), null, BindingMode.OneWayToSource);
        public static readonly BP HeaderProperty = BP.Of<ListView>("Header", typeof(object), changed: (l, o, n) => Layout.Adopt(l, o, n));

        public ListView() : this(ListViewCachingStrategy.RetainElement) { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }

        internal ListViewCachingStrategy CachingStrategy { get; }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool HasUnevenRows { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        /// <summary>
        /// Only ItemTapped exists here. Xamarin.Forms' ListView also raises ItemSelected when the
        /// selection changes.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// Empty in this stub. Xamarin.Forms asks the platform to scroll the list to the item.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }

        internal readonly List<object> Items = new List<object>();
        internal readonly List<Cell> Cells = new List<Cell>();

        internal override IEnumerable<Element> LogicalChildren => Header is Element h ? Cells.Prepend<Element>(h) : Cells;

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => UiHost.OnMain(() => Rebuild());

        // Keeps the cells that still match the start of ItemsSource and makes cells for the rest.
        void Rebuild(bool all = false)
        {
            var now = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            int keep = 0;
            while (!all && keep < Items.Count && keep < now.Count && Equals(Items[keep], now[keep])) keep++;
            if (keep < Items.Count)
            {
                foreach (var c in Cells.Skip(keep)) if (c != null) c.Parent = null;
                Items.RemoveRange(keep, Items.Count - keep);
                Cells.RemoveRange(keep, Cells.Count - keep);
            }
            foreach (var item in now.Skip(keep)) Append(item);
        }

        void Append(object item)
        {
            var t = ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, this) : ItemTemplate;
            // With no ItemTemplate, t is null and the row gets a null cell here. Xamarin.Forms
            // instead makes a TextCell showing the item's ToString().
            var content = t?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : null);
            Items.Add(item);
            Cells.Add(cell);
            if (cell == null) return;
            cell.BindingContext = item;
            cell.Parent = this;
        }

        internal void NotifyRowTapped(int index)
        {
            var item = Items[index];
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }
    }

    public class MenuItem : Element
    {
        public static readonly BP TextProperty = BP.Of<MenuItem>("Text", typeof(string));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FileImageSource Icon { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Clicked;
        internal void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ToolbarItem : MenuItem
    {
        public string Name { get; set; }
        public int Priority { get; set; }
        public ToolbarItemOrder Order { get; set; }
    }

    public interface IGestureRecognizer : INotifyPropertyChanged { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public TapGestureRecognizer() { }
        public TapGestureRecognizer(Action<View, object> tappedCallback) { TappedCallback = tappedCallback; }
        public Action<View, object> TappedCallback { get; set; }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;

        internal void SendTapped(View sender)
        {
            Tapped?.Invoke(sender, EventArgs.Empty);
            // The callback always gets null here. Xamarin.Forms passes TappedCallbackParameter, a
            // property this stub lacks.
            TappedCallback?.Invoke(sender, null);
        }
    }

    public sealed class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;
    }

    public sealed class PanGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;
    }

    /// <summary>
    /// Getter-only properties with no constructor, so Status, Scale and ScaleOrigin always hold
    /// default values in this stub. Xamarin.Forms builds these args with the gesture's status,
    /// scale and origin.
    /// </summary>
    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public GestureStatus Status { get; }
        public double Scale { get; }
        public Point ScaleOrigin { get; }
    }

    /// <summary>
    /// As with the pinch args, nothing here sets StatusType, TotalX or TotalY, so they stay at
    /// their defaults. Xamarin.Forms fills them from the gesture.
    /// </summary>
    public class PanUpdatedEventArgs : EventArgs
    {
        public GestureStatus StatusType { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    /// <summary>
    /// Empty in this stub. Xamarin.Forms' TextChangedEventArgs carries OldTextValue and
    /// NewTextValue.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
    }

    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only NewValue here. Xamarin.Forms' ValueChangedEventArgs also carries OldValue.
        /// </summary>
        public ValueChangedEventArgs(double newValue) { NewValue = newValue; }
        public double NewValue { get; }
    }

    public class FocusEventArgs : EventArgs
    {
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item) { Item = item; }
        public object Item { get; }
    }


    // Animations set the end value at once; the task completes after the animation's length.
    public static class ViewExtensions
    {
        static async Task<bool> Done(uint length, Action set) { set(); await Task.Delay((int)length); return false; }
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Done(length, () => view.Opacity = opacity);
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Done(length, () => view.Scale = scale);
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done(length, () => view.Rotation = rotation);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
            => Done(length, () => { view.TranslationX = x; view.TranslationY = y; });
    }
}
