// Stand-in for Mono.Android: Android.OS (Bundle, the external storage folders kept under the phone's data dir), Android.Net.Uri, Android.Speech.
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public static class Environment
    {
        public static string DirectoryMusic = "Music";
        public static string DirectoryPictures = "Pictures";
        public static string DirectoryDcim = "DCIM";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = Path.Combine(HostBridge.DataDir, type);
            // The folder is created here; Android returns the path without making sure the
            // directory exists.
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly System.Uri _uri;
        Uri(System.Uri uri) { _uri = uri; }

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath));
        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString, System.UriKind.RelativeOrAbsolute));
        public string Scheme => _uri.IsAbsoluteUri ? _uri.Scheme : null;
        public string Path => _uri.IsAbsoluteUri ? _uri.LocalPath : _uri.OriginalString;
        public override string ToString() => _uri.IsAbsoluteUri ? _uri.AbsoluteUri : _uri.OriginalString;
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ExtraResults = "android.speech.extra.RESULTS";
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
