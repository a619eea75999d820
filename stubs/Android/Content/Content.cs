// Stand-in for Mono.Android: Android.Content (Context, Intent, SharedPreferences kept in a file under the phone's data dir, BroadcastReceiver).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public partial class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        public Java.Lang.Object GetSystemService(string name) =>
            name == AlarmService ? new Android.App.AlarmManager() : name == NotificationService ? new Android.App.NotificationManager() : null;

        /// <summary>
        /// The mode is ignored and each call builds a new object over
        /// DataDir/shared_prefs/NAME.json, where Android keeps XML and hands back one shared
        /// instance per name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; private set; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; set; }
        internal Type Component { get; }
        internal Intent Inner { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Unlike Android, where SetType clears any Data set before and setting Data clears Type,
        /// here both are kept side by side.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { _extras[name] = value; return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { _extras[name] = value; return this; }
        public string GetStringExtra(string name) => GetExtra(name) as string;
        public int GetIntExtra(string name, int defaultValue) => GetExtra(name) is int value ? value : defaultValue;
        public IList<string> GetStringArrayListExtra(string name) => GetExtra(name) as IList<string>;
        internal object GetExtra(string name) => _extras.TryGetValue(name, out var v) ? v : null;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Inner = target }.PutExtra("android.intent.extra.TITLE", title);

        public override string ToString() =>
            string.Join(" ", new[] { Action ?? Component?.Name, Type, Data?.ToString() }.Where(s => s != null)
                .Concat(_extras.Select(e => e.Key + "=" + e.Value)).Concat(Inner == null ? new string[0] : new[] { "[" + Inner + "]" }));
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    // One JSON file per preferences name: DataDir/shared_prefs/NAME.json.
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string _file;
        readonly Dictionary<string, string> _pending = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            var dir = Path.Combine(HostBridge.DataDir, "shared_prefs");
            Directory.CreateDirectory(dir);
            _file = Path.Combine(dir, name + ".json");
        }

        Dictionary<string, string> Read() => File.Exists(_file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_file)) : new Dictionary<string, string>();

        public string GetString(string key, string defValue) => Read().TryGetValue(key, out var v) ? v : defValue;
        /// <summary>
        /// Returns the preferences object itself, so every editor shares one pending set; Android
        /// gives a fresh editor on each call.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { _pending[key] = value; return this; }

        public void Apply()
        {
            var all = Read();
            foreach (var p in _pending) all[p.Key] = p.Value;
            _pending.Clear();
            File.WriteAllText(_file, JsonSerializer.Serialize(all));
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object { }
}
