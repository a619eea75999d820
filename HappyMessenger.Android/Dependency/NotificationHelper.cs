/*
 * Subscribes and unsubscribes this device to Firebase Cloud Messaging topics named after a phone
 * number, so messages sent to that topic reach the device. Failures are shown to the user as a
 * long toast instead of being thrown.
 */
using Firebase.Messaging;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(NotificationHelper))]
namespace HappyMessenger.Droid.Dependency
{
    public class NotificationHelper : INotificationHelper
    {
        /// <summary>
        /// Subscribe catches its own exceptions, so RegisterFCM's toast appears only if something
        /// fails outside that call.
        /// </summary>
        public void RegisterFCM(string phoneNumber)
        {
            try
            {
                Subscribe(phoneNumber);
            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, Android.Widget.ToastLength.Long).Show();
            }

        }

        public void Subscribe(string phoneNumber)
        {
            try
            {
                FirebaseMessaging.Instance.SubscribeToTopic("/topics/" + phoneNumber);
            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, Android.Widget.ToastLength.Long).Show();
            }
        }

        public void Unsubscribe(string phoneNumber)
        {
            try
            {
                // The topic string is built the same way as in Subscribe, so the same phone number
                // removes exactly the subscription added there.
                FirebaseMessaging.Instance.UnsubscribeFromTopic("/topics/" + phoneNumber);
            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, ex.Message, Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
