/*
 * Takes over rendering of every Xamarin.Forms Editor on Android, letting the base class build the
 * native control before restyling it.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using HappyMessenger.Droid.CustomControls;
using Android.Graphics;

[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
namespace HappyMessenger.Droid.CustomControls
{
    public class CustomEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // SrcAtop paints the opaque colour only over pixels the background already draws,
                // so the drawable keeps its shape.
                Control.Background.SetColorFilter(Android.Graphics.Color.Argb(255, 239, 239, 239), PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
