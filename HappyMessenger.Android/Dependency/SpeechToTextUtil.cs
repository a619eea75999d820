/*
 * Starts Android's speech recognizer with request code 2000 and returns a task that finishes when
 * the recognition result is delivered.
 */
using Android.Content;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SpeechToTextUtil))]
namespace HappyMessenger.Droid.Dependency
{
    public class SpeechToTextUtil : ISpeechToTextUtil
    {
        public Task<MultimediaModel> Speech2Text(string language)
        {
            MainActivity activity = Forms.Context as MainActivity;
            Intent intent = new Intent("android.speech.action.RECOGNIZE_SPEECH");
            intent.PutExtra("android.speech.extra.LANGUAGE_MODEL", "free_form");
            // Silence limits are 1.5 seconds, and at least 15 seconds of input is requested. Only
            // one result is asked for, in the given language.
            intent.PutExtra("android.speech.extra.PROMPT", "...");
            intent.PutExtra("android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS", 1500);
            intent.PutExtra("android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS", 1500);
            intent.PutExtra("android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS", 15000);
            intent.PutExtra("android.speech.extra.MAX_RESULTS", 1);
            intent.PutExtra("android.speech.extra.LANGUAGE", language);
            activity.StartActivityForResult(intent, 2000);
            // The same completion source is used for image picking. Starting recognition replaces
            // any pending picker task, whose result can then no longer be delivered.
            activity.PickImageTaskCompletionSource = new TaskCompletionSource<MultimediaModel>();
            return activity.PickImageTaskCompletionSource.Task;
        }
    }
}
