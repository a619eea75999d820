// Stand-in for Mono.Android: Android.Media (a recorder that writes a real file and a player that fetches what it plays and tells the host).
using System;
using System.IO;
using System.Net.Http;
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
    public enum AudioSource { Mic = 1 }
    public enum OutputFormat { Mpeg4 = 2 }
    public enum AudioEncoder { Aac = 3 }

    // The host has no microphone: the recording is silence (16-bit mono PCM, 8 kHz, WAV) as long as it ran.
    public class MediaRecorder : Java.Lang.Object
    {
        string _file;
        DateTime _started;

        /// <summary>
        /// These ignore their arguments, whereas Android's MediaRecorder applies them; the output
        /// here is WAV whatever is set.
        /// </summary>
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetOutputFile(string path) { _file = path; }
        public void Prepare() { File.Create(_file).Dispose(); }
        public void Start() { _started = DateTime.UtcNow; }

        public void Stop()
        {
            int samples = (int)Math.Min(8000 * 600, 8000 * (DateTime.UtcNow - _started).TotalSeconds);
            using var w = new BinaryWriter(File.Create(_file));
            w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            HostBridge.Show("recorded " + _file);
        }

        public void Release() { }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        static readonly HttpClient Http = new HttpClient();
        Android.Net.Uri _uri;
        long _length;

        // Like Android: null when the media cannot be opened.
        public static MediaPlayer Create(Context context, Android.Net.Uri uri)
        {
            try
            {
                var bytes = uri.Scheme == "file" ? File.ReadAllBytes(uri.Path) : Http.GetByteArrayAsync(uri.ToString()).Result;
                return new MediaPlayer { _uri = uri, _length = bytes.Length };
            }
            catch { return null; }
        }

        public void Start() => HostBridge.Show("playing " + _uri + " (" + _length + " bytes)");
    }
}
