/*
 * Takes over rendering of every Xamarin.Forms Entry on Android and tints the native control's
 * background once the base renderer has created it.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using HappyMessenger.Droid.CustomControls;
using Android.Graphics;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]
namespace HappyMessenger.Droid.CustomControls
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control is null until base.OnElementChanged creates the native view, so the tint is
            // applied only after that call.
            if (Control != null)
            {
                Control.Background.SetColorFilter(Android.Graphics.Color.Argb(255, 239, 239, 239), PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
