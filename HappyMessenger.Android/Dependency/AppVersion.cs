/*
 * Returns the installed app's version name to shared code through the Xamarin.Forms
 * DependencyService, reading it from Android's package manager for the app's own package.
 */
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppVersion))]
namespace HappyMessenger.Droid.Dependency
{
    public class AppVersion : IAppVersion
    {
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }
    }
}
