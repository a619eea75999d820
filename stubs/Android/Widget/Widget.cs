// Stand-in for Mono.Android: Android.Views.View, Android.Widget (the EditText behind Forms entries, editors and pickers; Toast shown on the host).
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public Drawable Background { get; } = new Drawable();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Long = 1 }

    public class EditText : Android.Views.View
    {
        public EditText(Context context) { }

        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
    }

    public class Toast : Java.Lang.Object
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public void Show() => HostBridge.Show("toast: " + _text);
    }
}
