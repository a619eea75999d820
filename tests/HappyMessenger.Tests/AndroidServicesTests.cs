using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using HappyMessenger.Droid;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace HappyMessenger.Tests
{
    // One phone in the test process: the app started as Android starts it, its dependency services against the server stand-in.
    public sealed class AndroidDevice : IDisposable
    {
        public readonly ServerStandIn Server = new ServerStandIn();
        public readonly List<string> Shown = new List<string>();

        public AndroidDevice()
        {
            Constants.SERVER = Server.Url;
            // A new GUID-named folder per fixture keeps phone storage from carrying over between
            // runs. Dispose deletes it.
            HostBridge.DataDir = Path.Combine(Path.GetTempPath(), "hm-android-" + Guid.NewGuid().ToString("N"));
            HostBridge.Shown += l => { lock (Shown) Shown.Add(l); };
            // This thread is attached as the main thread before launch, and pending work is run
            // afterwards, so whatever OnCreate posted is done before any test starts.
            UiHost.AttachMainThread();
            HostBridge.Launch(new MainActivity());
            UiHost.RunPending();
        }

        public void Dispose()
        {
            Server.Dispose();
            // A failed deletion is ignored so that cleanup cannot fail the run.
            try { Directory.Delete(HostBridge.DataDir, true); } catch { }
        }
    }

    /// <summary>
    /// These tests share static HostBridge state, the DependencyService registry and
    /// Application.Current, so they must not run alongside other collections.
    /// </summary>
    [CollectionDefinition("android", DisableParallelization = true)]
    public class AndroidCollection : ICollectionFixture<AndroidDevice> { }

    [Collection("android")]
    public class AndroidServicesTests
    {
        readonly AndroidDevice _device;
        public AndroidServicesTests(AndroidDevice device) { _device = device; }

        /// <summary>
        /// Runs pending main-thread work, waiting 20 ms between rounds, until the condition holds
        /// or 10 seconds pass, and then asserts the condition. Attaching first lets continuations
        /// posted to the main thread run on this one.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            UiHost.AttachMainThread();
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!until() && DateTime.UtcNow < end) { UiHost.RunPending(); UiHost.WaitForWork(20); }
            Assert.True(until(), "timed out");
        }

        /// <summary>
        /// The task is pumped to completion before reading Result, because a continuation that
        /// needs the main thread would otherwise never run.
        /// </summary>
        static T Result<T>(Task<T> task) { Pump(() => task.IsCompleted); return task.Result; }
        static IMultimediaUtil Media => DependencyService.Get<IMultimediaUtil>();
        /// <summary>
        /// Lines are matched by prefix, so "toast: " matches any toast.
        /// </summary>
        bool WasShown(string start) { lock (_device.Shown) return _device.Shown.Any(l => l.StartsWith(start)); }

        /// <summary>
        /// Writes a solid teal PNG of the given size into phone storage and returns its path.
        /// </summary>
        static string Picture(string name, int width, int height)
        {
            var path = Path.Combine(HostBridge.DataDir, name);
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap)) canvas.Clear(SKColors.Teal);
            File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        [Fact]
        public void CancelledPickGivesNoFile()
        {
            var cancelled = Media.uploadImage("c", false, false);
            // Answering the pending picker with a file that does not exist delivers a Canceled
            // result, and uploadImage must turn that into null.
            HostBridge.CompleteWithFile(Path.Combine(HostBridge.DataDir, "missing.jpg"));
            Assert.Null(Result(cancelled));
        }

        [Fact]
        public void ProfileImageIsDownloadedOrNoImage()
        {
            // Before any download, the placeholder file name is returned.
            Assert.Equal("noimage.png", Media.getProfileImage("905550000011"));
            // Uploads a thumbnail for a second number straight to storage so the download has
            // something to fetch. The slash in the object name is escaped as %2F.
            _device.Server.Http.PostAsync(Constants.STORAGEURL.TrimEnd('/') + "?name=" + Uri.EscapeDataString("Profile/905550000012_thumb.jpg"),
                new System.Net.Http.ByteArrayContent(File.ReadAllBytes(Picture("p.png", 20, 20)))).Result.EnsureSuccessStatusCode();
            Media.downloadProfileImage("905550000012").Wait();
            // After the download, the path is the number's file under Pictures/BradaVo in phone
            // storage.
            Assert.Equal(Path.Combine(HostBridge.DataDir, "Pictures", "BradaVo", "905550000012"), Media.getProfileImage("905550000012"));
        }

        [Fact]
        public void TopicsFollowSubscriptionsAndAFailureShowsAToast()
        {
            var notifications = DependencyService.Get<INotificationHelper>();
            notifications.RegisterFCM("905550000013");
            var info = _device.Server.Url + "iid/info/" + Firebase.Iid.FirebaseInstanceId.Instance.Token;
            // Registering must subscribe the device token to a topic named after the number, and
            // the server's iid info shows that topic.
            Assert.NotNull(JObject.Parse(_device.Server.Http.GetStringAsync(info).Result)["rel"]["topics"]["905550000013"]);
            ((HappyMessenger.Droid.Dependency.NotificationHelper)notifications).Unsubscribe("905550000013");
            Assert.Null(JObject.Parse(_device.Server.Http.GetStringAsync(info).Result)["rel"]?["topics"]?["905550000013"]);

            var options = Firebase.FirebaseApp.Instance.Options;
            // Firebase is pointed at an address the test expects to fail, so Subscribe fails and
            // must show a toast. The finally block restores the options for the later tests that
            // share this device.
            Firebase.FirebaseApp.InitializeApp(Android.App.Application.Context, new Firebase.FirebaseOptions.Builder().SetDatabaseUrl("http://127.0.0.1:9/db/").Build());
            try { notifications.Subscribe("905550000013"); }
            finally { Firebase.FirebaseApp.InitializeApp(Android.App.Application.Context, options); }
            Assert.True(WasShown("toast: "));
        }

        [Fact]
        public void RenderersSetTheirColourFilterWhenShown()
        {
            // Entry, Editor and Picker are each expected to get a native background with the
            // colour filter #FFEFEFEF.
            var controls = new View[] { new Entry(), new Editor(), new Picker() };
            var layout = new StackLayout();
            foreach (var c in controls) layout.Children.Add(c);
            UiHost.AttachMainThread();
            // Setting MainPage creates the renderers, so it must happen before GetRenderer is
            // called.
            Application.Current.MainPage = new ContentPage { Content = layout };
            foreach (var c in controls)
                Assert.Equal("#FFEFEFEF", Xamarin.Forms.Platform.Android.Platform.GetRenderer(c).View.Background.ColorFilter.ToString());
        }
    }
}
