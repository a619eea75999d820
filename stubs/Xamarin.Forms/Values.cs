// Stand-in for Xamarin.Forms: value types (Color, Thickness, layout values, fonts, images, keyboards) and enums.
using System;
using System.Globalization;
using System.IO;

namespace Xamarin.Forms
{
    /// <summary>
    /// Components are stored as given, with no clamp to the 0–1 range, unlike the Xamarin.Forms
    /// Color constructor, which clamps each one.
    /// </summary>
    public readonly record struct Color(double R, double G, double B, double A)
    {
        public bool IsDefault => A < 0;

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        /// <summary>
        /// A 5- or 7-digit string is parsed as it stands here, for example 5 digits giving alpha 0.
        /// Xamarin.Forms FromHex returns Color.Default for any length other than 3, 4, 6 or 8
        /// digits.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) v |= 0xFF000000;
            return FromRgba((int)(v >> 16 & 255), (int)(v >> 8 & 255), (int)(v & 255), (int)(v >> 24));
        }

        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#")) return FromHex(s);
            var f = typeof(Color).GetField(s, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return f != null ? (Color)f.GetValue(null) : throw new FormatException($"'{s}' is not a Color");
        }

        /// <summary>
        /// Gives a field name such as "Red", or hex such as "#010203" for FromRgb(1, 2, 3).
        /// Xamarin.Forms instead prints a bracketed list of A, R, G, B, hue, saturation and
        /// luminosity.
        /// </summary>
        public override string ToString()
        {
            if (IsDefault) return "Default";
            foreach (var f in typeof(Color).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                if (f.FieldType == typeof(Color) && f.Name != nameof(Default) && Equals((Color)f.GetValue(null))) return f.Name;
            int B8(double x) => (int)Math.Round(x * 255);
            return A >= 1 ? $"#{B8(R):X2}{B8(G):X2}{B8(B):X2}" : $"#{B8(A):X2}{B8(R):X2}{B8(G):X2}{B8(B):X2}";
        }
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom)
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public readonly record struct LayoutOptions(LayoutAlignment Alignment, bool Expands)
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public readonly record struct Point(double X, double Y);
    public readonly record struct Size(double Width, double Height);

    public struct SizeRequest
    {
        /// <summary>
        /// Both sizes are dropped in this stub, which has no Request or Minimum property, unlike
        /// Xamarin.Forms, which stores and exposes them.
        /// </summary>
        public SizeRequest(Size request, Size minimum) { }
        public SizeRequest(Size request) : this(request, request) { }
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1 }
    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum TextAlignment { Start, Center }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }
    public enum SeparatorVisibility { Default, None }
    public enum ScrollToPosition { MakeVisible, End }
    public enum ToolbarItemOrder { Default, Primary }
    public enum GestureStatus { Started, Running, Completed }

    public readonly record struct Font(string FontFamily, double FontSize, FontAttributes FontAttributes)
    {
        public static Font Default => default;
        public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes = FontAttributes.None)
            => new Font(null, Device.GetNamedSize(size, typeof(Label)), attributes);
        public static Font OfSize(string name, double size) => new Font(name, size, FontAttributes.None);
        public Font WithAttributes(FontAttributes fontAttributes) => this with { FontAttributes = fontAttributes };
        public Font WithSize(double size) => this with { FontSize = size };
    }

    public sealed class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Chat { get; } = new Keyboard(nameof(Chat));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));
        public static Keyboard Telephone { get; } = new Keyboard(nameof(Telephone));
        public override string ToString() => name;
    }

    /// <summary>
    /// These instances carry no easing function here, while a Xamarin.Forms Easing wraps one and
    /// applies it through Ease.
    /// </summary>
    public sealed class Easing
    {
        public static readonly Easing Linear = new Easing();
        public static readonly Easing CubicInOut = new Easing();
        public static readonly Easing SpringOut = new Easing();
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = stream };
        /// <summary>
        /// Only schemes starting with "http" become a UriImageSource here. Xamarin.Forms treats any
        /// absolute URI whose scheme is not "file" as a URI source.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => source != null && Uri.TryCreate(source, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? new UriImageSource { Uri = u } : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => "File: " + File;
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => "Uri: " + Uri;
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
        public override string ToString()
        {
            using var s = Stream?.Invoke();
            return "Stream: " + (s == null ? "none" : s.CanSeek ? s.Length + " bytes" : "open");
        }
    }
}
