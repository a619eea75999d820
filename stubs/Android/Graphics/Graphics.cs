// Stand-in for Mono.Android: Android.Graphics (colours, colour filters, typefaces, bitmaps decoded, scaled and compressed with SkiaSharp).
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color Argb(int a, int r, int g, int b) => new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { SrcAtop = 9 }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface : Java.Lang.Object
    {
        public string Asset { get; private set; }
        /// <summary>
        /// Only the path is recorded; the asset manager is ignored and no font is loaded.
        /// </summary>
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path) => new Typeface { Asset = path };
        public override string ToString() => Asset;
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg, Png }
        internal SKBitmap Sk;

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(Sk);
            using var data = image.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap
        {
            Sk = src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight),
                filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest))
        };

        public new void Dispose() => Sk?.Dispose();
    }

    public static class BitmapFactory
    {
        // Like Android: null when the bytes are no image.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using var bytes = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length));
            using var codec = SKCodec.Create(bytes);
            return codec == null ? null : new Bitmap { Sk = SKBitmap.Decode(codec) };
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored and the colour is only stored, so nothing is tinted.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; }
    }
}
