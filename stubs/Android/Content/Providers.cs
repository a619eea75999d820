// Stand-in for Mono.Android: the phone's address book (ContactsContract through ContentResolver, kept as DataDir/contacts.txt, one `Name;Phone` a line) and PackageManager.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static class InterfaceConsts { public const string DisplayName = "display_name"; }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");
                public const string Number = "data1";
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Content
{
    public partial class Context
    {
        public ContentResolver ContentResolver => new ContentResolver();
        public PM.PackageManager PackageManager => new PM.PackageManager(GetType().Assembly);
        public string PackageName => GetType().Assembly.GetName().Name;
    }

    public class ContentResolver : Java.Lang.Object
    {
        // Only the phones table of the address book is there.
        public Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var file = Path.Combine(HostBridge.DataDir, "contacts.txt");
            // Selection, its arguments and the sort order are ignored, and any other URI gives an
            // empty cursor rather than the provider's answer.
            var rows = uri.ToString() != Provider.ContactsContract.CommonDataKinds.Phone.ContentUri.ToString() || !File.Exists(file)
                ? new List<Dictionary<string, string>>()
                : File.ReadAllLines(file).Select(l => l.Split(';')).Where(p => p.Length >= 2).Select(p => new Dictionary<string, string>
                    { [Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName] = p[0].Trim(), [Provider.ContactsContract.CommonDataKinds.Phone.Number] = p[1].Trim() }).ToList();
            return new Cursor { Rows = rows, Columns = projection };
        }

        /// <summary>
        /// Opens the URI's path as a local file whatever its scheme; Android resolves content URIs
        /// through their provider.
        /// </summary>
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);

        // The MIME type the media store keeps for a file, known here by its extension.
        public string GetType(Android.Net.Uri uri) => Path.GetExtension(uri.Path).ToLowerInvariant() switch
        {
            ".jpg" => "image/jpeg",
            ".mp4" => "video/mp4",
            _ => null
        };

        class Cursor : Java.Lang.Object, Database.ICursor
        {
            public List<Dictionary<string, string>> Rows;
            public string[] Columns;
            int _at = -1;
            public bool MoveToNext() => ++_at < Rows.Count;
            public int GetColumnIndex(string columnName) => System.Array.IndexOf(Columns, columnName);
            public string GetString(int columnIndex) => Rows[_at].TryGetValue(Columns[columnIndex], out var v) ? v : null;
            public void Close() { }
        }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    // The app's version is the version of the app's assembly.
    public class PackageManager : Java.Lang.Object
    {
        readonly System.Reflection.Assembly _app;
        internal PackageManager(System.Reflection.Assembly app) { _app = app; }

        /// <summary>
        /// Any package name gives this app's version; Android throws for a package that is not
        /// installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = _app.GetName().Version.ToString(3) };
    }
}
