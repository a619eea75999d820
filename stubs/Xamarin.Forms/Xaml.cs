// Stand-in for Xamarin.Forms.Xaml: markup extensions, service-provider types and a reflection loader for the embedded .xaml files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    [Flags] public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The options argument is ignored in this stub. The Xamarin.Forms attribute keeps it in an
        /// XamlCompilationOptions property.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    /// <summary>
    /// Declares no members in this stub, whereas the Xamarin.Forms interface exposes TargetObject
    /// and TargetProperty.
    /// </summary>
    public interface IProvideValueTarget
    {
    }

    /// <summary>
    /// Has no Resolve or TryResolve here, unlike the Xamarin.Forms interface, so nothing can
    /// resolve a type name through it.
    /// </summary>
    public interface IXamlTypeResolver
    {
    }

    /// <summary>
    /// Empty here, while the Xamarin.Forms interface exposes an XmlLineInfo property.
    /// </summary>
    public interface IXmlLineInfoProvider
    {
    }

    public class XmlLineInfo : IXmlLineInfo
    {
        public XmlLineInfo(int linenumber, int lineposition) { LineNumber = linenumber; LinePosition = lineposition; }
        public bool HasLineInfo() => true;
        public int LineNumber { get; }
        public int LinePosition { get; }
    }

    [ContentProperty("Path")]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        /// <summary>
        /// Builds the binding from Path alone. Mode, Converter and the other settings the
        /// Xamarin.Forms extension carries do not exist on this class.
        /// </summary>
        BindingBase IMarkupExtension<BindingBase>.ProvideValue(IServiceProvider serviceProvider)
            => new Binding(Path);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ((IMarkupExtension<BindingBase>)this).ProvideValue(serviceProvider);
    }

    [ContentProperty("Key")]
    public sealed class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }
        public DynamicResource ProvideValue(IServiceProvider serviceProvider) => new DynamicResource(Key);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> pages = new Dictionary<Assembly, Dictionary<string, XElement>>();

        // Builds the tree of the embedded .xaml whose x:Class is callingType onto the existing root object.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var asm = callingType.Assembly;
            Dictionary<string, XElement> map;
            lock (pages)
                if (!pages.TryGetValue(asm, out map))
                {
                    pages[asm] = map = new Dictionary<string, XElement>();
                    foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using var s = asm.GetManifestResourceStream(name);
                        var root = XDocument.Load(s).Root;
                        var cls = (string)root.Attribute(XamlReader.X + "Class");
                        if (cls != null) map[cls] = root;
                    }
                }
            if (!map.TryGetValue(callingType.FullName, out var xaml))
                throw new XamlParseException("No embedded XAML resource has x:Class=\"" + callingType.FullName + "\"");
            new XamlReader(view, asm, new NameScope()).LoadRoot(xaml);
            return view;
        }
    }

    sealed class XamlReader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["String"] = typeof(string), ["Double"] = typeof(double), ["Int32"] = typeof(int), ["Boolean"] = typeof(bool),
            ["Object"] = typeof(object), ["Single"] = typeof(float), ["TimeSpan"] = typeof(TimeSpan), ["Uri"] = typeof(Uri),
        };
        static bool allLoaded;

        readonly object root;
        readonly Assembly asm;
        readonly NameScope scope;

        internal XamlReader(object root, Assembly asm, NameScope scope) { this.root = root; this.asm = asm; this.scope = scope; }

        internal void LoadRoot(XElement e)
        {
            if (root is BindableObject b) NameScope.SetNameScope(b, scope);
            Fill(root, e);
        }

        object CreateScoped(XElement e)
        {
            var o = Create(e);
            if (o is BindableObject b) NameScope.SetNameScope(b, scope);
            return o;
        }

        object Create(XElement e)
        {
            if (e.Name.Namespace == X)
                return e.Name.LocalName == "Null" ? null : ValueConverter.FromString(e.Value, XType(e.Name.LocalName));
            var type = ResolveType(e.Name.NamespaceName, e.Name.LocalName, e, (string)e.Attribute(X + "TypeArguments"));
            if (type == typeof(DataTemplate))
            {
                var content = e.Elements().FirstOrDefault();
                var (r, a) = (root, asm);
                return new DataTemplate(() => content == null ? null : new XamlReader(r, a, new NameScope()).CreateScoped(content));
            }
            if ((type.IsValueType || type == typeof(string)) && !e.HasElements)
                return ValueConverter.FromString(e.Value, type);
            var args = e.Element(X + "Arguments")?.Elements().Select(Create).ToArray();
            var caching = (string)e.Attribute("CachingStrategy");
            if (args == null && caching != null && typeof(ListView).IsAssignableFrom(type))
                args = new object[] { Enum.Parse(typeof(ListViewCachingStrategy), caching) };
            var o = args == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args);
            Fill(o, e);
            return o;
        }

        void Fill(object o, XElement e)
        {
            foreach (var a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                if (a.Name.Namespace == X)
                {
                    if (a.Name.LocalName == "Name") scope.RegisterName(a.Value, o);
                    continue;
                }
                if (a.Name.Namespace != XNamespace.None || a.Name.LocalName == "CachingStrategy" && o is ListView) continue;
                SetMember(o, e, a.Name.LocalName, a.Value);
            }
            foreach (var c in e.Elements())
            {
                if (c.Name == X + "Arguments") continue;
                int dot = c.Name.LocalName.IndexOf('.');
                if (dot > 0) SetPropertyElement(o, e, c, c.Name.LocalName.Substring(dot + 1));
                else AddContent(o, c, Create(c));
            }
            if (!e.HasElements && e.Value.Trim().Length > 0 && ContentProperty(o) is string cp) SetMember(o, e, cp, e.Value.Trim());
        }

        static string ContentProperty(object o) => o.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        void SetPropertyElement(object o, XElement e, XElement c, string name)
        {
            var kids = c.Elements().ToList();
            if (kids.Count == 0) { SetMember(o, e, name, c.Value); return; }
            var values = kids.Select(Create).ToList();
            var pi = FindProperty(o.GetType(), name);
            var current = pi?.GetValue(o);
            bool single = values.Count == 1 && pi != null && pi.CanWrite && pi.PropertyType.IsInstanceOfType(values[0]);
            if (current is ResourceDictionary rd && !single)
                for (int i = 0; i < kids.Count; i++) rd[(string)kids[i].Attribute(X + "Key")] = values[i];
            else if (current is IList list && !single)
                foreach (var v in values) list.Add(v);
            else SetMember(o, e, name, values[0]);
        }

        void AddContent(object o, XElement c, object child)
        {
            if (o is ResourceDictionary rd) { rd[(string)c.Attribute(X + "Key")] = child; return; }
            var cp = ContentProperty(o);
            if (cp == null)
            {
                if (o is IList l) { l.Add(child); return; }
                throw new XamlParseException(o.GetType().Name + " has no content property for <" + c.Name.LocalName + ">");
            }
            var pi = FindProperty(o.GetType(), cp);
            if (pi.GetValue(o) is IList list && !(pi.CanWrite && pi.PropertyType.IsInstanceOfType(child))) list.Add(child);
            else SetMember(o, c.Parent, cp, child);
        }

        // Sets a property, attached property (Owner.Prop), event or markup extension; value is attribute text or a built object.
        void SetMember(object o, XElement e, string name, object value)
        {
            var t = o.GetType();
            BindableProperty bp;
            PropertyInfo pi = null;
            int dot = name.IndexOf('.');
            if (dot > 0)
                bp = BindableProperty.Find(ResolveType(e.GetDefaultNamespace().NamespaceName, name.Substring(0, dot), e), name.Substring(dot + 1));
            else
            {
                var ev = t.GetEvent(name);
                if (ev != null && value is string handler)
                {
                    var m = FindMethod(root.GetType(), handler) ?? throw new XamlParseException($"No method {handler} on {root.GetType().Name}");
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, m));
                    return;
                }
                pi = FindProperty(t, name);
                bp = BindableProperty.Find(t, name);
                if (pi != null && !pi.CanWrite && bp == null) pi = null;
            }
            if (pi == null && bp == null) throw new XamlParseException($"No property {name} on {t.Name}");
            var type = pi?.PropertyType ?? bp.ReturnType;
            if (value is string s && s.StartsWith("{") && !s.StartsWith("{}"))
            {
                var (kind, args) = ParseMarkup(s);
                if (kind == "Binding" && !typeof(BindingBase).IsAssignableFrom(type))
                {
                    ((BindableObject)o).SetBinding(bp ?? throw new XamlParseException($"{name} on {t.Name} is not bindable"), MakeBinding(e, args));
                    return;
                }
                if (kind == "DynamicResource")
                {
                    ((Element)o).SetDynamicResource(bp, args[0].Value);
                    return;
                }
                value = Markup(e, kind, args);
            }
            else if (value is string text) value = ValueConverter.FromString(text, type);
            if (pi != null && pi.CanWrite) pi.SetValue(o, ValueConverter.To(value, type));
            else ((BindableObject)o).SetValue(bp, value);
        }

        object Markup(XElement e, string kind, List<(string Key, string Value)> args)
        {
            string first = args.Count > 0 ? args[0].Value : null;
            switch (kind)
            {
                case "Null": return null;
                case "Binding": return MakeBinding(e, args);
                case "Reference": return scope.FindByName(first);
                case "Type": return TypeRef(first, e);
                case "StaticResource":
                    object v = null;
                    if ((root as Element)?.TryFindResource(first, out v) == true || Application.Current?.Resources.TryGetValue(first, out v) == true) return v;
                    throw new XamlParseException("StaticResource not found for key " + first);
                case "Static":
                    int d = first.LastIndexOf('.');
                    var st = TypeRef(first.Substring(0, d), e);
                    var member = first.Substring(d + 1);
                    return st.GetField(member)?.GetValue(null) ?? st.GetProperty(member)?.GetValue(null);
                // Kinds other than Null, Binding, Reference, Type, StaticResource, Static and
                // DynamicResource throw here, including extensions such as OnPlatform that
                // Xamarin.Forms XAML accepts.
                default: throw new XamlParseException("Unknown markup extension " + kind);
            }
        }

        Binding MakeBinding(XElement e, List<(string Key, string Value)> args)
        {
            var b = new Binding();
            foreach (var (k, v) in args)
            {
                object val = v.StartsWith("{") ? Markup(e, ParseMarkup(v).Kind, ParseMarkup(v).Args) : v;
                switch (k ?? "Path")
                {
                    case "Path": b.Path = v; break;
                    case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                    case "Converter": b.Converter = (IValueConverter)val; break;
                    case "ConverterParameter": b.ConverterParameter = val; break;
                    case "StringFormat": b.StringFormat = v; break;
                    case "Source": b.Source = val; break;
                    // Binding settings such as FallbackValue or TargetNullValue, which
                    // Xamarin.Forms XAML accepts, throw here.
                    default: throw new XamlParseException("Unknown Binding property " + k);
                }
            }
            return b;
        }

        // "{Kind a, B=c, D={Inner x}}" -> Kind and its positional/named arguments.
        static (string Kind, List<(string Key, string Value)> Args) ParseMarkup(string s)
        {
            s = s.Trim();
            s = s.Substring(1, s.Length - 2).Trim();
            int sp = s.IndexOf(' ');
            var kind = sp < 0 ? s : s.Substring(0, sp);
            if (kind.Contains(':')) kind = kind.Substring(kind.IndexOf(':') + 1);
            if (kind.EndsWith("Extension")) kind = kind.Substring(0, kind.Length - 9);
            var args = new List<(string, string)>();
            var cur = new StringBuilder();
            int depth = 0, eq = -1;
            bool quoted = false;
            void Flush()
            {
                var p = cur.ToString();
                if (p.Trim().Length > 0)
                    args.Add(eq < 0 ? (null, Unquote(p)) : (p.Substring(0, eq).Trim(), Unquote(p.Substring(eq + 1))));
                cur.Clear(); eq = -1;
            }
            foreach (var ch in sp < 0 ? "" : s.Substring(sp + 1))
            {
                if (ch == '\'') quoted = !quoted;
                else if (!quoted && ch == '{') depth++;
                else if (!quoted && ch == '}') depth--;
                if (ch == ',' && depth == 0 && !quoted) { Flush(); continue; }
                if (ch == '=' && depth == 0 && !quoted && eq < 0) eq = cur.Length;
                cur.Append(ch);
            }
            Flush();
            return (kind, args);
        }

        static string Unquote(string v)
        {
            v = v.Trim();
            return v.Length > 1 && v[0] == '\'' && v[v.Length - 1] == '\'' ? v.Substring(1, v.Length - 2) : v;
        }

        static Type XType(string name) => XTypes.TryGetValue(name, out var t) ? t : throw new XamlParseException("Unknown x:" + name);

        Type TypeRef(string qualified, XElement ctx)
        {
            int c = qualified.IndexOf(':');
            var ns = c < 0 ? ctx.GetDefaultNamespace() : ctx.GetNamespaceOfPrefix(qualified.Substring(0, c));
            return ResolveType(ns.NamespaceName, qualified.Substring(c + 1), ctx);
        }

        internal Type ResolveType(string ns, string local, XElement ctx, string typeArgs = null)
        {
            if (ns == X.NamespaceName) return XType(local);
            var targs = typeArgs?.Split(',').Select(a => TypeRef(a.Trim(), ctx)).ToArray();
            var t = FindType(ns, targs == null ? local : local + "`" + targs.Length, asm);
            return targs == null ? t : t.MakeGenericType(targs);
        }

        // xmlns -> CLR type: the Forms namespace, or clr-namespace:NS[;assembly=A] (A loaded by name when it exists, else any loaded assembly).
        internal static Type FindType(string ns, string name, Assembly local)
        {
            string clrNs, asmName = null;
            if (ns == Forms) clrNs = "Xamarin.Forms";
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring(14).Split(';');
                clrNs = parts[0];
                asmName = parts.Skip(1).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
            }
            else throw new XamlParseException("Unknown xmlns " + ns);
            var full = clrNs + "." + name;
            Type t = null;
            if (asmName != null) try { t = Assembly.Load(asmName).GetType(full); } catch (IOException) { }
            t ??= local?.GetType(full) ?? typeof(XamlReader).Assembly.GetType(full) ?? Loaded(full);
            if (t == null && !allLoaded)
            {
                allLoaded = true;
                foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(f)); } catch (Exception) { }
                t = Loaded(full);
            }
            return t ?? throw new XamlParseException($"Type {name} not found in {ns}");
        }

        static Type Loaded(string full) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(x => x != null);

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m != null) return m;
            }
            return null;
        }
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public class XamlServiceProvider : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public void Add(Type type, object service) => services[type] = service;
        public object GetService(Type serviceType) => services.TryGetValue(serviceType, out var s) ? s : null;
    }

    public class SimpleValueTargetProvider : IProvideValueTarget
    {
        /// <summary>
        /// Both arguments are dropped, so no target object or property is kept, unlike the
        /// Xamarin.Forms provider.
        /// </summary>
        public SimpleValueTargetProvider(object[] objectAndParents, object targetProperty) { }
    }

    public interface INameScopeProvider
    {
    }

    public class NameScopeProvider : INameScopeProvider
    {
        public INameScope NameScope { get; set; }
    }

    public class XmlNamespaceResolver : IXmlNamespaceResolver
    {
        readonly Dictionary<string, string> namespaces = new Dictionary<string, string>();
        public void Add(string prefix, string ns) => namespaces[prefix] = ns;
        public IDictionary<string, string> GetNamespacesInScope(XmlNamespaceScope scope) => namespaces;
        public string LookupNamespace(string prefix) => namespaces.TryGetValue(prefix, out var ns) ? ns : null;
        public string LookupPrefix(string namespaceName) => namespaces.FirstOrDefault(p => p.Value == namespaceName).Key;
    }

    public class XamlTypeResolver : IXamlTypeResolver
    {
        /// <summary>
        /// The resolver and assembly are ignored in this stub. The Xamarin.Forms resolver uses them
        /// to map XAML type names to CLR types.
        /// </summary>
        public XamlTypeResolver(IXmlNamespaceResolver namespaceResolver, Assembly currentAssembly) { }
    }

    public class XmlLineInfoProvider : IXmlLineInfoProvider
    {
        /// <summary>
        /// The line info is dropped here, while Xamarin.Forms exposes it through the provider's
        /// XmlLineInfo property.
        /// </summary>
        public XmlLineInfoProvider(IXmlLineInfo xmlLineInfo) { }
    }
}
