/*
 * Shows an about page whose version label is filled once, at construction, from the platform's
 * IAppVersion service resolved through DependencyService.
 */
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutView : ContentPage
	{
		public AboutView ()
		{
			InitializeComponent ();
            // Runs after InitializeComponent, which creates versionLabel from the XAML.
            loadInformation();
		}

        private void loadInformation()
        {
            versionLabel.Text = DependencyService.Get<IAppVersion>().GetVersion();
        }

	}
}
