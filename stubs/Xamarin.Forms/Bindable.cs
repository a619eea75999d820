// Stand-in for Xamarin.Forms: bindable properties, bindings, elements, name scopes, templates and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

[assembly: InternalsVisibleTo("AndroidHost")]
[assembly: InternalsVisibleTo("HappyMessenger.Tests")]

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal ValidateValueDelegate Validate;
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;

        BindableProperty(string name, Type type, object def, BindingMode mode)
        {
            PropertyName = name; ReturnType = type;
            DefaultValue = def ?? (type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
        }

        /// <summary>
        /// declaringType is ignored and no DeclaringType is kept in this stub, whereas
        /// Xamarin.Forms exposes it on the created property.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode)
            { Validate = validateValue, Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue };

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue);

        // Short form used by the controls below: typed change callback on the owner.
        internal static BindableProperty Of<TOwner>(string name, Type type, object def = null, BindingMode mode = BindingMode.OneWay,
            Action<TOwner, object, object> changed = null) where TOwner : BindableObject
            => Create(name, type, typeof(TOwner), def, mode, propertyChanged: changed == null ? null : (b, o, n) => changed((TOwner)b, o, n));

        // Finds the static XxxProperty field of a type (or its bases).
        internal static BindableProperty Find(Type type, string name)
            => type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        object context;
        bool contextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => context;
            set { contextSet = true; SetContext(value); }
        }

        internal void SetInheritedBindingContext(object value)
        {
            if (!contextSet) SetContext(value);
        }

        void SetContext(object value)
        {
            if (ReferenceEquals(context, value)) return;
            context = value;
            foreach (var b in bindings.Values.ToList()) b.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public object GetValue(BindableProperty property)
            => values.TryGetValue(property, out var v) ? v : property.DefaultValue;

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false);

        internal void SetValueCore(BindableProperty p, object value, bool fromBinding)
        {
            value = ValueConverter.To(value, p.ReturnType);
            if (p.Validate != null && !p.Validate(this, value))
                throw new ArgumentException("Value was an invalid value for " + p.PropertyName, nameof(value));
            if (p.Coerce != null) value = p.Coerce(this, value);
            bindings.TryGetValue(p, out var b);
            if (!fromBinding && b != null && b.Mode != BindingMode.TwoWay && b.Mode != BindingMode.OneWayToSource)
            {
                bindings.Remove(p); b.Detach(); b = null;
            }
            var old = GetValue(p);
            if (Equals(old, value) && values.ContainsKey(p)) return;
            p.Changing?.Invoke(this, old, value);
            values[p] = value;
            if (!Equals(old, value))
            {
                OnPropertyChanged(p.PropertyName);
                p.Changed?.Invoke(this, old, value);
            }
            if (!fromBinding && b != null) b.PushBack(value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (bindings.Remove(targetProperty, out var old)) old.Detach();
            var e = new BindingExpression(this, targetProperty, (Binding)binding);
            bindings[targetProperty] = e;
            e.Apply();
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// There is no FallbackValue or TargetNullValue in this stub. A missing or null source value
    /// always falls back to the property's default, as BindingExpression.Apply does. Xamarin.Forms'
    /// BindingBase offers both values.
    /// </summary>
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter;
            StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        // Reads a dotted path from an object ("" or "." is the object itself).
        internal static object Eval(object source, string path)
        {
            foreach (var part in Parts(path))
            {
                if (source == null) return null;
                source = source.GetType().GetProperty(part)?.GetValue(source);
            }
            return source;
        }

        /// <summary>
        /// Splits only on dots. An indexer step such as Items[0], which Xamarin.Forms binding paths
        /// accept, finds no property in this stub. Apply then stops the walk and sets the target
        /// property's default, and Eval returns null.
        /// </summary>
        internal static string[] Parts(string path)
            => string.IsNullOrWhiteSpace(path) || path.Trim() == "." ? new string[0] : path.Trim().Split('.');
    }

    // A live binding: follows the path, listens to every INotifyPropertyChanged on it and writes back for two-way modes.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<INotifyPropertyChanged> listened = new List<INotifyPropertyChanged>();
        object leaf;
        PropertyInfo leafProperty;

        internal BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
        }

        internal BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        internal void Detach()
        {
            foreach (var n in listened) n.PropertyChanged -= OnSourceChanged;
            listened.Clear();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e) => UiHost.OnMain(Apply);

        internal void Apply()
        {
            Detach();
            object cur = binding.Source ?? target.BindingContext;
            var parts = Binding.Parts(binding.Path);
            bool ok = cur != null;
            leaf = null; leafProperty = null;
            for (int i = 0; ok && i < parts.Length; i++)
            {
                if (cur is INotifyPropertyChanged n && Mode != BindingMode.OneTime) { n.PropertyChanged += OnSourceChanged; listened.Add(n); }
                var pi = cur.GetType().GetProperty(parts[i]);
                if (pi == null) { ok = false; break; }
                if (i == parts.Length - 1) { leaf = cur; leafProperty = pi; }
                cur = pi.GetValue(cur);
                ok = cur != null || i == parts.Length - 1;
            }
            if (Mode == BindingMode.OneWayToSource) { PushBack(target.GetValue(property)); return; }
            object value = ok ? cur : null;
            try
            {
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (binding.StringFormat != null && value != null) value = string.Format(binding.StringFormat, value);
                target.SetValueCore(property, value == null ? property.DefaultValue : ValueConverter.To(value, property.ReturnType), true);
            }
            catch (Exception ex) when (!(ex is TargetInvocationException))
            {
                UiHost.Log($"Binding: '{binding.Path}' -> {property.PropertyName}: {ex.Message}");
            }
        }

        internal void PushBack(object value)
        {
            if (leafProperty == null || !leafProperty.CanWrite) return;
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            leafProperty.SetValue(leaf, ValueConverter.To(value, leafProperty.PropertyType));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class Element : BindableObject, IDynamicResourceHandler
    {
        Element parent;
        Dictionary<BindableProperty, string> dynamicResources;

        public Element Parent
        {
            get => parent;
            set
            {
                parent = value;
                if (value != null) SetInheritedBindingContext(value.BindingContext);
                if (dynamicResources != null) foreach (var d in dynamicResources) ApplyResource(d.Key, d.Value);
                if (value != null && value.Shown) UiHost.Show(this);
            }
        }

        internal bool Shown;

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            foreach (var c in LogicalChildren.ToList()) c?.SetInheritedBindingContext(BindingContext);
            base.OnBindingContextChanged();
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            (dynamicResources ??= new Dictionary<BindableProperty, string>())[property] = key;
            ApplyResource(property, key);
        }

        void ApplyResource(BindableProperty property, string key)
        {
            if (TryFindResource(key, out var v)) SetValue(property, v);
        }

        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if ((e as VisualElement)?.ResourcesOrNull?.TryGetValue(key, out value) == true
                    || (e as Application)?.ResourcesOrNull?.TryGetValue(key, out value) == true) return true;
            value = null;
            return Application.Current?.ResourcesOrNull?.TryGetValue(key, out value) == true;
        }
    }

    // Collection of child elements: keeps Parent (and so the inherited BindingContext) in step.
    public class ElementCollection<T> : ObservableCollection<T>
    {
        readonly Element owner;
        internal ElementCollection(Element owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e) e.Parent = owner;
        }
        protected override void SetItem(int index, T item)
        {
            if (this[index] is Element old) old.Parent = null;
            base.SetItem(index, item);
            if (item is Element e) e.Parent = owner;
        }
        protected override void RemoveItem(int index)
        {
            if (this[index] is Element e) e.Parent = null;
            base.RemoveItem(index);
        }
        protected override void ClearItems()
        {
            foreach (var e in this.OfType<Element>()) e.Parent = null;
            base.ClearItems();
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is INameScope s) return (T)s.FindByName(name);
            return default(T);
        }
    }

    /// <summary>
    /// A plain dictionary in this stub. It has no MergedDictionaries, no Source and no Add(Style)
    /// with an implicit key, all of which Xamarin.Forms' ResourceDictionary has.
    /// </summary>
    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class DataTemplate : IDataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        internal Func<object> LoadTemplate { get; set; }
        Func<object> IDataTemplate.LoadTemplate { get => LoadTemplate; set => LoadTemplate = value; }
        /// <summary>
        /// Returns null when no loader is set. Xamarin.Forms throws InvalidOperationException in
        /// that case.
        /// </summary>
        public object CreateContent() => LoadTemplate?.Invoke();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public sealed class Style
    {
        /// <summary>
        /// The target type is dropped and there are no Setters, so assigning a Style here changes
        /// nothing on the element. In Xamarin.Forms the style's setters are applied to the element.
        /// </summary>
        public Style(Type targetType) { }
    }

    /// <summary>
    /// Only the abstract string overload exists here. Xamarin.Forms' TypeConverter also has
    /// CanConvertFrom and ConvertFrom.
    /// </summary>
    public abstract class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    public interface IExtendedTypeConverter
    {
        object ConvertFromInvariantString(string value, IServiceProvider serviceProvider);
    }

    public sealed class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => ValueConverter.FromString(value, typeof(GridLength));
    }

    public sealed class FontTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => ValueConverter.FromString(value, typeof(Font));
    }

    public sealed class FontSizeConverter : TypeConverter, IExtendedTypeConverter
    {
        public override object ConvertFromInvariantString(string value) => ValueConverter.FromString(value, typeof(double));
        object IExtendedTypeConverter.ConvertFromInvariantString(string value, IServiceProvider serviceProvider) => ConvertFromInvariantString(value);
    }

    // Conversions shared by SetValue, bindings and the XAML loader.
    static class ValueConverter
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static object To(object v, Type t)
        {
            if (v == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            var op = Implicit(v.GetType(), t);
            if (op != null) return op.Invoke(null, new[] { v });
            if (v is string s) return FromString(s, t);
            if (t == typeof(string)) return v is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : v.ToString();
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsEnum) return Enum.ToObject(u, v);
            if (v is IConvertible && (u.IsPrimitive || u == typeof(decimal))) return System.Convert.ChangeType(v, u, Inv);
            return v;
        }

        static MethodInfo Implicit(Type from, Type to)
        {
            foreach (var m in from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static)))
                if (m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                    return m;
            return null;
        }

        internal static object FromString(string s, Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (u != null) { if (s.Length == 0) return null; t = u; }
            s = s.Trim();
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(double) && Enum.TryParse<NamedSize>(s, true, out var ns) && !double.TryParse(s, NumberStyles.Float, Inv, out _))
                return Device.GetNamedSize(ns, typeof(Label));
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, Inv);
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Thickness))
            {
                var n = s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(GridLength))
            {
                if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), Inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, Inv));
            }
            if (t == typeof(LayoutOptions) || t == typeof(Keyboard) || t == typeof(Easing))
                return (object)t.GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
                    ?? t.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
                    ?? throw new FormatException($"'{s}' is not a {t.Name}");
            if (t == typeof(Font))
            {
                var f = Font.Default;
                foreach (var part in s.Split(',').Select(x => x.Trim()))
                    if (double.TryParse(part, NumberStyles.Float, Inv, out var size)) f = f.WithSize(size);
                    else if (Enum.TryParse<NamedSize>(part, true, out var named)) f = f.WithSize(Device.GetNamedSize(named, typeof(Label)));
                    else if (Enum.TryParse<FontAttributes>(part, true, out var a)) f = f.WithAttributes(f.FontAttributes | a);
                    else f = Font.OfSize(part, f.FontSize).WithAttributes(f.FontAttributes);
                return f;
            }
            if (t.IsAssignableFrom(typeof(List<string>))) return s.Split(',').Select(x => x.Trim()).ToList();
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (t == typeof(DateTime)) return DateTime.Parse(s, Inv);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            var op = Implicit(typeof(string), t);
            if (op != null) return op.Invoke(null, new object[] { s });
            var tc = TypeDescriptor.GetConverter(t);
            if (tc.CanConvertFrom(typeof(string))) return tc.ConvertFromInvariantString(s);
            throw new FormatException($"Cannot convert '{s}' to {t.Name}");
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        internal IEnumerable<KeyValuePair<string, object>> Names => names;

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (GetNameScope(bindable) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }

    public sealed class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    public interface IDynamicResourceHandler
    {
        void SetDynamicResource(BindableProperty property, string key);
    }
}
