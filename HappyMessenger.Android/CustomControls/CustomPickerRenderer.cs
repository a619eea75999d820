/*
 * Takes over rendering of every Xamarin.Forms Picker on Android, giving the native control a
 * bundled font in bold and the same background tint as the other renderers.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using HappyMessenger.Droid.CustomControls;
using Android.Graphics;

[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]
namespace HappyMessenger.Droid.CustomControls
{
    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // The font is loaded from the app's assets by file name, so that file must ship in
                // the Android assets folder.
                Typeface face = Typeface.CreateFromAsset(Context.Assets, "segoepr.ttf");
                Control.SetTypeface(face, TypefaceStyle.Bold);

                Control.Background.SetColorFilter(Android.Graphics.Color.Argb(255, 239, 239, 239), PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
