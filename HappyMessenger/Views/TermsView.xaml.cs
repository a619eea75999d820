/*
 * Shows a terms page whose accept button swaps the app's main page for a new login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TermsView : ContentPage
	{
		public TermsView ()
		{
			InitializeComponent ();
            // Must follow InitializeComponent, which creates acceptBtn from the XAML.
            bindEvents();
		}

        private void bindEvents()
        {
            acceptBtn.Clicked += AcceptBtn_Clicked;
            
        }

        private void AcceptBtn_Clicked(object sender, EventArgs e)
        {
            goToLogin();
        }

        private void goToLogin()
        {
            // Replacing MainPage, rather than pushing, leaves no back route to this page.
            Application.Current.MainPage = new LoginView();
        }
    }
}
