/*
 * Stores the user's phone number and display name in a private "Profile" SharedPreferences file
 * and reads them back into a ProfileModel. Both methods use the same keys.
 */
using Android.Content;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Android.App;
using HappyMessengerLibrary.Models;

[assembly: Dependency(typeof(SharedPreferencesUtil))]
namespace HappyMessenger.Droid.Dependency
{
    public class SharedPreferencesUtil : ISharedPreferencesUtil
    {
        public ProfileModel ReadProfile()
        {
            ProfileModel profile = new ProfileModel();
            ISharedPreferences prefs = (Forms.Context as Activity).GetSharedPreferences("Profile", FileCreationMode.Private);
            // Keys never written come back as null.
            profile.PhoneNumber = prefs.GetString("phoneNumber", null);
            profile.DisplayName = prefs.GetString("displayName", null);
            return profile;
        }

        public void WriteProfile(string phoneNumber, string displayName)
        {
            ISharedPreferences prefs = (Forms.Context as Activity).GetSharedPreferences("Profile", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("phoneNumber", phoneNumber);
            editor.PutString("displayName", displayName);
            // Apply updates the in-memory values at once and writes to disk asynchronously, so a
            // ReadProfile right afterwards already sees the new values.
            editor.Apply();
        }
    }
}
