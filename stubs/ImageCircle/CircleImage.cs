// Stand-in for ImageCircle.Forms.Plugin and CachedImageCircle: round images are plain Images with a border colour and thickness.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.White);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(CircleImage), 0f);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float BorderThickness { get => (float)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    }
}

namespace CachedImageCircle.Forms.Plugin.Abstractions
{
    public class CircleCachedImage : FFImageLoading.Forms.CachedImage
    {
        /// <summary>
        /// These are plain properties here, not bindable ones as in the plugin, so bindings and
        /// styles cannot set them.
        /// </summary>
        public Color BorderColor { get; set; }
        public float BorderThickness { get; set; }
    }
}
