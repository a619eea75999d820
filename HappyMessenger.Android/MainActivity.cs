/*
 * Hosts the Xamarin.Forms app on Android. On launch it initialises Firebase with the configured
 * database URL and copies the launching intent's extras into ChatsView's static fields. It stores
 * any message JSON that came with them, then loads App. It also turns camera, gallery and
 * speech-recogniser results into a MultimediaModel delivered through
 * PickImageTaskCompletionSource, which must be set before those activities start. The camera path
 * expects _tempFile to point at the photo.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Speech;
using Firebase;
using HappyMessenger.Views;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using Xamarin.Forms.Platform.Android;

namespace HappyMessenger.Droid
{
    [Activity(Label = "HappyMessenger", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Read only for request code 500, where the photo is loaded from this file rather than
        /// from the result intent.
        /// </summary>
        public static Java.IO.File _tempFile;
        /// <summary>
        /// OnActivityResult does nothing while this is null; TrySetResult ignores a second result
        /// for a source that has already completed.
        /// </summary>
        public TaskCompletionSource<MultimediaModel> PickImageTaskCompletionSource;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Initialised before Forms and App so Firebase exists before any page loads.
            FirebaseApp.InitializeApp(this, new FirebaseOptions.Builder().SetApplicationId("happymessenger").SetDatabaseUrl(Constants.DATABASEURL).Build());
            Xamarin.Forms.Forms.Init(this, bundle);
            // IsGroup acts as the marker: the other extras are read only when it is present, and
            // int.Parse throws if it is not a number.
            if (Intent.GetStringExtra("IsGroup") != null)
            {
                ChatsView._isGroup = int.Parse(Intent.GetStringExtra("IsGroup"));
                ChatsView._from = Intent.GetStringExtra("From");
                // A missing or malformed GroupID becomes Guid.Empty instead of throwing.
                ChatsView._groupID = System.Guid.TryParse(Intent.GetStringExtra("GroupID"), out var id) ? id : System.Guid.Empty;
                ChatsView._tab = Intent.GetStringExtra("Tab");
                // The message JSON is saved locally before LoadApplication runs.
                if (Intent.GetStringExtra("MessageModel") != null)
                    new MessagesController().saveJSONMessage(Intent.GetStringExtra("MessageModel"));
            }
            LoadApplication(new App());
        }

        // 500: camera (the photo is in _tempFile), 1000: gallery (image or video), 2000: speech recogniser (text in FileName).
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Copied to a local so the null check and the completion use the same instance.
            var completion = PickImageTaskCompletionSource;
            if (completion == null)
                return;
            // A cancelled or failed activity completes with null so the awaiting caller still
            // resumes.
            if (resultCode != Result.Ok)
            {
                completion.TrySetResult(null);
                return;
            }
            if (requestCode == 2000)
            {
                // The recogniser returns candidate texts; the first is taken, or null if the list
                // is absent or empty.
                completion.TrySetResult(new MultimediaModel { FileName = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults)?.FirstOrDefault() });
                return;
            }
            // A camera result is read from the temp file, a gallery result from the URI in the
            // result intent.
            var uri = requestCode == 500 ? Android.Net.Uri.FromFile(_tempFile) : data.Data;
            var bytes = new MemoryStream();
            using (var input = ContentResolver.OpenInputStream(uri))
                input.CopyTo(bytes);
            // The MIME type comes from the result URI when there is one, and a camera file URI may
            // resolve to no type, so image/jpeg is assumed. Any type starting with "video" marks a
            // video; everything else counts as an image.
            var type = ContentResolver.GetType(data?.Data ?? uri) ?? "image/jpeg";
            // FileName is the last segment of the URI path.
            completion.TrySetResult(new MultimediaModel { FileBytes = bytes.ToArray(), FileName = Path.GetFileName(uri.Path), FileType = type.StartsWith("video") ? "video" : "image" });
        }
    }
}
