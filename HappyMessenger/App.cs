/*
 * Chooses the first page from the locally stored profile. Without a phone number the user goes to
 * TermsView. Otherwise the saved number and name are copied into Constants, which controllers read
 * as the current user, and MainView opens inside a NavigationPage.
 */
using HappyMessenger.Views;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Xamarin.Forms;

namespace HappyMessenger
{
    public class App : Application
    {
        public static string currentKey;

        public App()
        {
            ProfileModel profile = DependencyService.Get<ISharedPreferencesUtil>().ReadProfile();
            if (string.IsNullOrEmpty(profile.PhoneNumber))
            {
                MainPage = new TermsView();
            }
            else
            {
                Constants.USERPHONENUMBER = profile.PhoneNumber;
                Constants.USERDISPLAYNAME = profile.DisplayName;
                MainPage = new NavigationPage(new MainView());
            }
        }
    }
}
