using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using HappyMessenger.Droid;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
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
            HostBridge.DataDir = Path.Combine(Path.GetTempPath(), "hm-android-" + Guid.NewGuid().ToString("N"));
            HostBridge.Shown += l => { lock (Shown) Shown.Add(l); };
            UiHost.AttachMainThread();
            HostBridge.Launch(new MainActivity());
            UiHost.RunPending();
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(HostBridge.DataDir, true); } catch { }
        }
    }

    [CollectionDefinition("android", DisableParallelization = true)]
    public class AndroidCollection : ICollectionFixture<AndroidDevice> { }

    [Collection("android")]
    public class AndroidServicesTests : IImageRefreshor
    {
        readonly AndroidDevice _device;
        int _refreshed;
        public AndroidServicesTests(AndroidDevice device) { _device = device; }
        public void ImageUploadedRefresh() => _refreshed++;

        static void Pump(Func<bool> until)
        {
            UiHost.AttachMainThread();
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!until() && DateTime.UtcNow < end) { UiHost.RunPending(); UiHost.WaitForWork(20); }
            Assert.True(until(), "timed out");
        }

        static T Result<T>(Task<T> task) { Pump(() => task.IsCompleted); return task.Result; }
        static IMultimediaUtil Media => DependencyService.Get<IMultimediaUtil>();
        string Storage(string name) => Constants.STORAGEURL + Uri.EscapeDataString(name) + "?alt=media";
        bool WasShown(string start) { lock (_device.Shown) return _device.Shown.Any(l => l.StartsWith(start)); }

        static string Picture(string name, int width, int height)
        {
            var path = Path.Combine(HostBridge.DataDir, name);
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap)) canvas.Clear(SKColors.Teal);
            File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        [Fact]
        public void CameraAndGalleryGiveTheFileAndItsType()
        {
            var picture = Picture("cam.png", 40, 30);
            var camera = Media.uploadImage("a", false, true);
            Assert.Equal(500, HostBridge.Pending.RequestCode);
            HostBridge.CompleteWithFile(picture);
            var image = Result(camera);
            Assert.Equal("image", image.FileType);
            Assert.Equal(File.ReadAllBytes(picture), image.FileBytes);
            Assert.True(File.Exists(MainActivity._tempFile.AbsolutePath));

            var video = Path.Combine(HostBridge.DataDir, "clip.mp4");
            File.WriteAllBytes(video, new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 });
            var gallery = Media.uploadImage("b", false, false);
            Assert.Equal(1000, HostBridge.Pending.RequestCode);
            HostBridge.CompleteWithFile(video);
            Assert.Equal("video", Result(gallery).FileType);

            var cancelled = Media.uploadImage("c", false, false);
            HostBridge.CompleteWithFile(Path.Combine(HostBridge.DataDir, "missing.jpg"));
            Assert.Null(Result(cancelled));
        }

        [Fact]
        public void ResizeAndUploadImageStoresBothSizesAndVideosAsTheyAre()
        {
            _refreshed = 0;
            Media.ResizeAndUploadImage(File.ReadAllBytes(Picture("big.png", 2000, 1000)), "905550000010", true, false, this);
            Pump(() => _refreshed == 1);
            var http = _device.Server.Http;
            Pump(() => http.GetAsync(Storage("Profile/905550000010.jpg")).Result.IsSuccessStatusCode);
            Assert.Equal(1280, SKBitmap.Decode(http.GetByteArrayAsync(Storage("Profile/905550000010.jpg")).Result).Width);
            Assert.Equal(75, SKBitmap.Decode(http.GetByteArrayAsync(Storage("Profile/905550000010_thumb.jpg")).Result).Height);

            var clip = new byte[] { 1, 2, 3, 4, 5 };
            Media.ResizeAndUploadImage(clip, "v.mp4", false, true, this);
            Pump(() => _refreshed == 2);
            Assert.Equal(clip, http.GetByteArrayAsync(Storage("Attachments/v.mp4")).Result);
        }

        [Fact]
        public void RecordedAudioIsUploadedAndPlayed()
        {
            _refreshed = 0;
            Media.recordAudio("voice.mp4");
            Media.uploadAudio("voice.mp4", this);
            Pump(() => _refreshed == 1);
            Assert.True(File.Exists(Path.Combine(HostBridge.DataDir, "Music", "voice.mp4")));
            Media.playAudio(Storage("Attachments/voice.mp4"), false);
            Assert.True(WasShown("playing " + Constants.STORAGEURL + "Attachments%2Fvoice.mp4"));
        }

        [Fact]
        public void ProfileImageIsDownloadedOrNoImage()
        {
            Assert.Equal("noimage.png", Media.getProfileImage("905550000011"));
            _device.Server.Http.PostAsync(Constants.STORAGEURL.TrimEnd('/') + "?name=" + Uri.EscapeDataString("Profile/905550000012_thumb.jpg"),
                new System.Net.Http.ByteArrayContent(File.ReadAllBytes(Picture("p.png", 20, 20)))).Result.EnsureSuccessStatusCode();
            Media.downloadProfileImage("905550000012").Wait();
            Assert.Equal(Path.Combine(HostBridge.DataDir, "Pictures", "BradaVo", "905550000012"), Media.getProfileImage("905550000012"));
        }

        [Fact]
        public void TopicsFollowSubscriptionsAndAFailureShowsAToast()
        {
            var notifications = DependencyService.Get<INotificationHelper>();
            notifications.RegisterFCM("905550000013");
            var info = _device.Server.Url + "iid/info/" + Firebase.Iid.FirebaseInstanceId.Instance.Token;
            Assert.NotNull(JObject.Parse(_device.Server.Http.GetStringAsync(info).Result)["rel"]["topics"]["905550000013"]);
            ((HappyMessenger.Droid.Dependency.NotificationHelper)notifications).Unsubcscribe("905550000013");
            Assert.Null(JObject.Parse(_device.Server.Http.GetStringAsync(info).Result)["rel"]?["topics"]?["905550000013"]);

            var options = Firebase.FirebaseApp.Instance.Options;
            Firebase.FirebaseApp.InitializeApp(Android.App.Application.Context, new Firebase.FirebaseOptions.Builder().SetDatabaseUrl("http://127.0.0.1:9/db/").Build());
            try { notifications.Subscribe("905550000013"); }
            finally { Firebase.FirebaseApp.InitializeApp(Android.App.Application.Context, options); }
            Assert.True(WasShown("toast: "));
        }

        [Fact]
        public void ReminderShowsTheTaskNotificationWhenDue()
        {
            var end = DateTime.Now.AddHours(2);
            DependencyService.Get<IReminderUtil>().AddEvent(new TasksModel { Title = "Rapor", EndDate = end });
            Assert.Equal(end.AddMinutes(-30), HostBridge.Alarms.Single().Due, TimeSpan.FromSeconds(61));
            Assert.Equal(0, HostBridge.FireDueAlarms(false));
            Assert.Equal(1, HostBridge.FireDueAlarms(true));
            Assert.True(WasShown("notification: Rapor: Rapor görevinin süresinin dolmasına 30dk kaldı."));
        }

        [Fact]
        public void SpeechToTextGivesWhatWasSaid()
        {
            var speech = DependencyService.Get<ISpeechToTextUtil>().Speech2Text("tr");
            Assert.Equal("android.speech.action.RECOGNIZE_SPEECH", HostBridge.Pending.Intent.Action);
            HostBridge.CompleteWithSpeech("merhaba");
            Assert.Equal("merhaba", Result(speech).FileName);
        }

        [Fact]
        public void RenderersSetTheirColourFilterWhenShown()
        {
            var controls = new View[] { new Entry(), new Editor(), new Picker() };
            var layout = new StackLayout();
            foreach (var c in controls) layout.Children.Add(c);
            UiHost.AttachMainThread();
            Application.Current.MainPage = new ContentPage { Content = layout };
            foreach (var c in controls)
                Assert.Equal("#FFEFEFEF", Xamarin.Forms.Platform.Android.Platform.GetRenderer(c).View.Background.ColorFilter.ToString());
        }

        [Fact]
        public void ContactsAndVersionComeFromThePhone()
        {
            File.WriteAllText(Path.Combine(HostBridge.DataDir, "contacts.txt"), "Ali;0555 000 00 14\nVeli;+90 555 000 00 15\n");
            var contacts = DependencyService.Get<IContactUtil>().GetContacts();
            Assert.Equal(new[] { "Ali=905550000014", "Veli=905550000015" }, contacts.Select(c => c.DisplayName + "=" + c.PhoneNumber));
            Assert.Equal("1.0.0", DependencyService.Get<IAppVersion>().GetVersion());
        }
    }
}
