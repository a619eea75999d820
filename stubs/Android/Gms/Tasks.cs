// Stand-in for Xamarin.GooglePlayServices.Tasks: Android.Gms.Tasks.Task with success listeners run on the main thread.
using System.Threading;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        readonly System.Threading.Tasks.Task<Java.Lang.Object> _work;

        protected Task(System.Threading.Tasks.Task<Java.Lang.Object> work) { _work = work; }

        // The listener runs once the work succeeded, on the thread (context) that added it.
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            var main = SynchronizationContext.Current;
            _work.ContinueWith(t =>
            {
                if (t.Status != System.Threading.Tasks.TaskStatus.RanToCompletion) return;
                if (main != null) main.Post(_ => listener.OnSuccess(t.Result), null);
                else listener.OnSuccess(t.Result);
            });
            return this;
        }
    }
}
