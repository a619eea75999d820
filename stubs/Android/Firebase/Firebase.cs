// Stand-in for Xamarin.Firebase.Common/.Storage/.Messaging/.Iid: the app's Firebase client, talking to the server whose addresses the app passes in
// (storage: the URL given to GetReferenceFromUrl; topic subscriptions and the pushes they bring: the iid and fcm routes beside the database URL of the FirebaseOptions).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.Content;
using Android.Runtime;

namespace Firebase
{
    public class FirebaseOptions : Java.Lang.Object
    {
        public string DatabaseUrl { get; private set; }

        public class Builder
        {
            readonly FirebaseOptions _o = new FirebaseOptions();
            /// <summary>
            /// The application id is dropped; only the database URL is kept.
            /// </summary>
            public Builder SetApplicationId(string id) { return this; }
            public Builder SetDatabaseUrl(string url) { _o.DatabaseUrl = url; return this; }
            public FirebaseOptions Build() => _o;
        }
    }

    public class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp _instance;
        internal static readonly HttpClient Http = new HttpClient();

        public FirebaseOptions Options { get; private set; }

        public static FirebaseApp Instance =>
            _instance ?? throw new InvalidOperationException("Default FirebaseApp is not initialized in this process.");

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options) => _instance = new FirebaseApp { Options = options };
    }
}

namespace Firebase.Iid
{
    // The device's registration token: one id per phone, kept in its data dir.
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get { _ = FirebaseApp.Instance; return new FirebaseInstanceId(); } }

        public string Token
        {
            get
            {
                var file = Path.Combine(HostBridge.DataDir, "firebase_token");
                // The token is a random GUID made on the phone, not one issued by the Firebase
                // servers, and it never changes.
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get { _ = FirebaseApp.Instance; return new FirebaseMessaging(); } }

        public Android.Gms.Tasks.Task SubscribeToTopic(string topic) => Topic(HttpMethod.Post, topic);
        public Android.Gms.Tasks.Task UnsubscribeFromTopic(string topic) => Topic(HttpMethod.Delete, topic);

        static Android.Gms.Tasks.Task Topic(HttpMethod method, string topic)
        {
            if (topic.StartsWith("/topics/")) topic = topic.Substring(8);
            var url = new Uri(new Uri(FirebaseApp.Instance.Options.DatabaseUrl),
                "../iid/v1/" + Iid.FirebaseInstanceId.Instance.Token + "/rel/topics/" + Uri.EscapeDataString(topic));
            // The request runs synchronously and a failed status throws here, whereas Firebase
            // completes the returned task with the failure.
            FirebaseApp.Http.Send(new HttpRequestMessage(method, url)).EnsureSuccessStatusCode();
            if (method == HttpMethod.Post) Receive(new Uri(new Uri(FirebaseApp.Instance.Options.DatabaseUrl), "../fcm/device/" + Iid.FirebaseInstanceId.Instance.Token));
            return new Done();
        }

        static readonly HttpClient Stream = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static bool _receiving;

        // The phone's push service: takes the pushes sent to the topics its token follows and shows each in the tray.
        static void Receive(Uri url)
        {
            if (_receiving) return;
            _receiving = true;
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        using var reader = new StreamReader(await Stream.GetStreamAsync(url));
                        string line;
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            var push = JsonNode.Parse(line);
                            HostBridge.Notify((string)push["notification"]?["title"], (string)push["notification"]?["body"],
                                push["data"].AsObject().Where(d => d.Value != null).ToDictionary(d => d.Key, d => d.Value.ToString()));
                        }
                    }
                    catch { }
                    await System.Threading.Tasks.Task.Delay(1000);
                }
            });
        }

        class Done : Android.Gms.Tasks.Task { public Done() : base(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null)) { } }
    }
}

namespace Firebase.Storage
{
    public class FirebaseStorage : Java.Lang.Object
    {
        public static FirebaseStorage Instance { get { _ = FirebaseApp.Instance; return new FirebaseStorage(); } }

        // url: BUCKETURL/o/ or BUCKETURL/o/ESCAPEDPATH, e.g. http://127.0.0.1:5000/v0/b/happymessenger/o/
        public StorageReference GetReferenceFromUrl(string url)
        {
            var u = url.Split('?')[0];
            int o = u.IndexOf("/o/");
            if (o < 0 && u.EndsWith("/o")) o = u.Length - 2;
            if (o < 0) throw new ArgumentException("The storage Uri could not be parsed: " + url);
            return new StorageReference(u.Substring(0, o + 2), Uri.UnescapeDataString(u.Substring(Math.Min(u.Length, o + 3))).Trim('/'));
        }
    }

    public class StorageReference : Java.Lang.Object
    {
        readonly string _objects, _path;
        internal StorageReference(string objects, string path) { _objects = objects; _path = path; }

        public StorageReference Child(string path) => new StorageReference(_objects, _path == "" ? path.Trim('/') : _path + "/" + path.Trim('/'));

        public UploadTask PutBytes(byte[] bytes) => new UploadTask(System.Threading.Tasks.Task.Run<Java.Lang.Object>(async () =>
        {
            var res = await FirebaseApp.Http.PostAsync(_objects + "?name=" + Uri.EscapeDataString(_path), new ByteArrayContent(bytes));
            res.EnsureSuccessStatusCode();
            return new UploadTask.TaskSnapshot();
        }));

        public override string ToString() => _objects + "/" + Uri.EscapeDataString(_path);
    }

    public class UploadTask : Android.Gms.Tasks.Task
    {
        internal UploadTask(System.Threading.Tasks.Task<Java.Lang.Object> work) : base(work) { }

        /// <summary>
        /// The snapshot carries none of the byte counts or metadata that Firebase's snapshot
        /// offers.
        /// </summary>
        public class TaskSnapshot : Java.Lang.Object
        {
        }
    }
}
