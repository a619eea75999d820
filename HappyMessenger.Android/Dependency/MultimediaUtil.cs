/*
 * Android side of the multimedia interface, resolved through DependencyService. Images and videos
 * are chosen through MainActivity and returned as a task. Images are resized into full and
 * thumbnail JPEGs and uploaded to Firebase Storage under a Profile or Attachments folder. Audio is
 * recorded to the public Music folder and uploaded, and files are downloaded to public folders. A
 * static recorder carries state from recordAudio to uploadAudio. The upload callback is held in an
 * instance field until Firebase reports success.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Media;
using Android.Content;
using Xamarin.Forms;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Android.Graphics;
using Firebase.Storage;

[assembly: Dependency(typeof(MultimediaUtil))]
namespace HappyMessenger.Droid.Dependency
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets this managed object be passed to Firebase as a Java
    /// IOnSuccessListener.
    /// </summary>
    public class MultimediaUtil : Java.Lang.Object, IMultimediaUtil, Android.Gms.Tasks.IOnSuccessListener
    {
        static Firebase.FirebaseApp firebaseApp;
        /// <summary>
        /// OnSuccess notifies the refreshor stored here, which Upload sets on the main thread just
        /// before it attaches the listener.
        /// </summary>
        IImageRefreshor _refreshor;


        /// <summary>
        /// Static, so the recorder that recordAudio starts is still reachable when uploadAudio
        /// stops it.
        /// </summary>
        static MediaRecorder _recorder;

        /// <summary>
        /// recordAudio must have run first: the recorder is stopped and released here, then the
        /// file is read back from the same Music-folder path and uploaded to Attachments.
        /// </summary>
        public void uploadAudio(string fileName, IImageRefreshor refreshor)
        {
            _recorder.Stop();
            _recorder.Release();
            var fileBytes = File.ReadAllBytes(new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMusic), fileName).AbsolutePath);
            Upload(fileBytes, fileName, false, refreshor);
        }

        /// <summary>
        /// Opens the camera (request code 500) or a gallery chooser (request code 1000). The
        /// returned task is the completion source stored on MainActivity, and it finishes only when
        /// that source's result is set.
        /// </summary>
        public Task<MultimediaModel> uploadImage(string fileName, bool isProfile, bool isCamera)
        {
            MainActivity activity = Forms.Context as MainActivity;
            if (isCamera)
            {
                var intent = new Intent("android.media.action.STILL_IMAGE_CAMERA");
                // The camera writes to this GUID-named file in Pictures; it is kept on
                // MainActivity so it outlives this call.
                MainActivity._tempFile = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), System.Guid.NewGuid().ToString());
                // "output" is the extra that tells the camera app which file to write the photo
                // to.
                intent.PutExtra("output", Android.Net.Uri.FromFile(MainActivity._tempFile));
                activity.StartActivityForResult(intent, 500);
            }
            else
            {
                var intent = new Intent();
                intent.SetType("image/*,video/*");
                intent.SetAction(Intent.ActionPick);
                activity.StartActivityForResult(Android.Content.Intent.CreateChooser(intent, "Resim/Video Seçin"),1000);
            }
            // A new source replaces any earlier one on the activity, so only the most recent
            // request's task can complete.
            activity.PickImageTaskCompletionSource = new TaskCompletionSource<MultimediaModel>();
            return activity.PickImageTaskCompletionSource.Task;
        }

        public Task<MultimediaModel> uploadVideo(string fileName)
        {
            return null;
        }

        /// <summary>
        /// Runs on the thread pool. Videos are uploaded unchanged. Each image becomes two JPEGs,
        /// and only the thumbnail upload carries the callback, so the refresh follows the
        /// thumbnail's success alone.
        /// </summary>
        public Task ResizeAndUploadImage(byte[] imageByte, string fileName, bool isProfile, bool isVideo, IImageRefreshor taskCompleted)
        {
            return Task.Run(() =>
            {
                if (isVideo)
                {
                    Upload(imageByte, fileName, false, taskCompleted);
                }
                else
                {
                    // For a 4000×3000 photo this gives 1280×960 for the full image and 150×112 for
                    // the thumbnail.
                    var resizedImage = ResizeImage(imageByte, 1280);
                    var resizedThumb = ResizeImage(imageByte, 150);

                    Upload(resizedImage, fileName + ".jpg", isProfile, null);
                    // With isProfile the object ends up at Profile/<fileName>_thumb.jpg, the path
                    // downloadProfileImage requests.
                    Upload(resizedThumb, fileName + "_thumb.jpg", isProfile, taskCompleted);
                }

            });
        }

        /// <summary>
        /// MediaRecorder needs this order: source, format, encoder, output file, Prepare, Start.
        /// Calling a setter out of order throws an IllegalStateException.
        /// </summary>
        public void recordAudio(string fileName)
        {
            _recorder = new MediaRecorder();
            _recorder.SetAudioSource(AudioSource.Mic);
            _recorder.SetOutputFormat(OutputFormat.Mpeg4);
            _recorder.SetAudioEncoder(AudioEncoder.Aac);
            _recorder.SetOutputFile(new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMusic), fileName).AbsolutePath);
            _recorder.Prepare();
            _recorder.Start();
        }
        public void playAudio(string url, bool isFile)
        {
            try
            {
                if (!isFile)
                {
                    // MediaPlayer.Create prepares the player from the URL and returns it ready to
                    // start.
                    MediaPlayer mediaPlayer = MediaPlayer.Create(Forms.Context, Android.Net.Uri.Parse(url));
                    mediaPlayer.Start();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Blocks on .Result for the download. A non-200 status, an empty body or bytes that do not
        /// decode as a bitmap end the method without calling the callback. Otherwise the image is
        /// re-encoded as JPEG at quality 100 into DCIM/HappyMessenger under a GUID name.
        /// </summary>
        public void downloadImage(string url, IImageRefreshor taskCompleted)
        {
            try
            {
                var imageName = Guid.NewGuid() + ".jpg";
                Bitmap bitmap = null;

                HttpClient httpClient = new HttpClient();
                var httpData = httpClient.GetAsync(url);
                if ((int)httpData.Result.StatusCode != 200)
                    return;

                var loadImageTask = httpData.Result.Content.ReadAsByteArrayAsync();
                if (loadImageTask != null && (loadImageTask.Result != null && loadImageTask.Result.Length > 0))
                {
                    bitmap = BitmapFactory.DecodeByteArray(loadImageTask.Result, 0, loadImageTask.Result.Length);
                }
                if (bitmap == null)
                    return;

                var root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath + "/HappyMessenger/";
                var localPath = System.IO.Path.Combine(root, imageName);

                if (!Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }
                var stream = new FileStream(localPath, FileMode.Create);
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                stream.Close();

                stream.Dispose();
                httpClient.Dispose();
                bitmap.Dispose();
                httpData.Dispose();
                loadImageTask.Dispose();

                // The refresh runs only after the file is written; exceptions are only logged and
                // skip it.
                if (taskCompleted != null)
                    taskCompleted.ImageUploadedRefresh();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Unlike downloadImage, writes the response bytes as they arrive without decoding, yet
        /// still names the file with a .jpg extension.
        /// </summary>
        public void downloadFile(string url, IImageRefreshor taskCompleted)
        {
            try
            {
                var fileName = Guid.NewGuid() + ".jpg";
                HttpClient httpClient = new HttpClient();
                var httpData = httpClient.GetAsync(url);
                if ((int)httpData.Result.StatusCode != 200)
                    return;
                var root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath + "/HappyMessenger/";
                var localPath = System.IO.Path.Combine(root, fileName);

                if (!Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }
                using (var stream = new FileStream(localPath, FileMode.Create))
                {
                    var fileContent = httpData.Result.Content.ReadAsByteArrayAsync().Result;
                    stream.Write(fileContent, 0, fileContent.Length);
                }

                if (taskCompleted != null)
                    taskCompleted.ImageUploadedRefresh();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Builds STORAGEURL/Profile or STORAGEURL/Attachments plus fileName, and PutBytes starts
        /// the upload. When a refreshor is given, it is stored and the success listener attached on
        /// the main thread, so OnSuccess calls whichever refreshor was stored last. Exceptions end
        /// the upload with no callback.
        /// </summary>
        void Upload(byte[] fileByte, string fileName, bool isProfile, IImageRefreshor refreshor)
        {
            try
            {
                var result = FirebaseStorage.Instance.GetReferenceFromUrl(HappyMessengerLibrary.Base.Constants.STORAGEURL)
                               .Child(isProfile ? "Profile" : "Attachments")
                               .Child(fileName)
                               .PutBytes(fileByte);

                if (refreshor != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _refreshor = refreshor;
                        result.AddOnSuccessListener(this);
                    });
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Scales so the longer side fits maxSize while keeping the aspect ratio. Images already
        /// within maxSize keep their size, and a null input returns null.
        /// </summary>
        byte[] ResizeImage(byte[] imageByte, int maxSize)
        {
            if (imageByte != null)
            {
                Stream stream = new MemoryStream();
                Bitmap originalImage = BitmapFactory.DecodeByteArray(imageByte, 0, imageByte.Length);
                originalImage.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                imageByte = ((MemoryStream)stream).ToArray();

                double width = originalImage.Width;
                double height = originalImage.Height;
                double finalWidth = 0;
                double finalHeight = 0;
                // Square images take the height branch. For 200×200 with maxSize 150, height 200 >
                // 150 gives 150×150, and a 100×100 image stays 100×100.
                if (width > height)
                {
                    if (width > maxSize)
                    {
                        finalWidth = maxSize;
                        finalHeight = maxSize * height / width;
                    }
                    else
                    {
                        finalWidth = width;
                        finalHeight = height;
                    }
                }
                else
                {
                    if (height > maxSize)
                    {
                        finalHeight = maxSize;
                        finalWidth = maxSize * width / height;
                    }
                    else
                    {
                        finalWidth = width;
                        finalHeight = height;
                    }
                }


                // Passing true applies bilinear filtering while scaling.
                Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(originalImage, (int)finalWidth, (int)finalHeight, true);
                Stream s = new MemoryStream();
                resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, s);
                imageByte = ((MemoryStream)s).ToArray();

                originalImage.Dispose();
                resizedBitmap.Dispose();
                s.Dispose();
                s.Close();

                return imageByte;
            }
            else
            {
                return null;
            }
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            _refreshor.ImageUploadedRefresh();
        }

        /// <summary>
        /// Fetches the profile thumbnail on the thread pool and caches it, swallowing any failure.
        /// </summary>
        public Task downloadProfileImage(string profileId)
        {
            return Task.Run(() =>
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    // %2F encodes the slash in the object path Profile/<id>_thumb.jpg. The random
                    // nocache value makes each request URL distinct, so an earlier cached response
                    // is not reused.
                    var httpData = httpClient.GetAsync(HappyMessengerLibrary.Base.Constants.STORAGEURL + "Profile%2F" + profileId + "_thumb.jpg?alt=media&nocache=" + Guid.NewGuid().ToString());
                    if ((int)httpData.Result.StatusCode != 200)
                        return;
                    // The cached file is named by profileId alone, the same path getProfileImage
                    // checks.
                    var root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath + "/BradaVo/";
                    var localPath = System.IO.Path.Combine(root, profileId);
                    if (!Directory.Exists(root))
                    {
                        Directory.CreateDirectory(root);
                    }
                    Bitmap bitmap = null;
                    var loadImageTask = httpData.Result.Content.ReadAsByteArrayAsync();
                    if (loadImageTask != null && (loadImageTask.Result != null && loadImageTask.Result.Length > 0))
                    {
                        bitmap = BitmapFactory.DecodeByteArray(loadImageTask.Result, 0, loadImageTask.Result.Length);
                    }
                    if (bitmap == null)
                        return;
                    var stream = new FileStream(localPath, FileMode.Create);
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    stream.Close();

                    stream.Dispose();
                    httpClient.Dispose();
                    bitmap.Dispose();
                    httpData.Dispose();
                    loadImageTask.Dispose();
                }
                catch { }

            });
        }

        /// <summary>
        /// Returns the cached path when the file exists. Otherwise it starts a background download
        /// and immediately returns the "noimage.png" placeholder, so a later call finds the file
        /// once the download has finished.
        /// </summary>
        public string getProfileImage(string profileId)
        {
            var root = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath + "/BradaVo/";
            var localPath = System.IO.Path.Combine(root, profileId);

            if (!File.Exists(localPath))
            {
                Task.Run(() =>
                {
                    downloadProfileImage(profileId);
                });

                return "noimage.png";
            }
            else
            {
                return localPath;
            }

        }

        public new void Dispose()
        {

        }
    }
}
