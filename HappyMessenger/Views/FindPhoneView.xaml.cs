/*
 * Looks up the typed phone number, shows at most one matching person as a list item, and spins the
 * search button meanwhile. The lookup runs on a background task, and a static flag tells the spin
 * loop when the lookup has ended or failed.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using HappyMessengerLibrary.ViewModels;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindPhoneView : ContentPage
    {
        /// <summary>
        /// Set by search to stop the spin loop; animate resets it afterwards so the next search
        /// spins again.
        /// </summary>
        private static bool synced = false;

        public FindPhoneView()
        {
            this.InitializeComponent();
            bindEvents();
        }

        private void bindEvents()
        {
            this.searchBtn.Clicked += SearchBtn_Clicked;
        }

        private void SearchBtn_Clicked(object sender, EventArgs e)
        {
            search();
        }

        private void search()
        {
            Task.Run(() =>
            {
                animate();

                try
                {
                    FindPersonController fpc = new FindPersonController();
                    CommonViewModel viewModel = new CommonViewModel();

                    var list = fpc.FindPerson(Util.GetCorrectPhoneFormat(this.searchPhoneInput.Text)).EliminatePhoneNumbers().Take(1);

                    synced = true;

                    // Each person becomes one list item, with the phone number shown both as its
                    // value and as its summary.
                    viewModel.List = new ObservableCollection<ListModel>(list.Select(x => new ListModel { Image = x.Image, PhoneNumber = x.PhoneNumber, Title = x.DisplayName, Summary = x.PhoneNumber }));

                    // The lookup runs on a pool thread, so the binding change is posted to the
                    // main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BindingContext = viewModel;
                    });
                }
                catch
                {
                    synced = true;
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Hata", "Sunucuya bağlanılamadı.", "Tamam"));
                }
            });
        }

        async private void animate()
        {
            while (!synced)
            {
                // Each pass turns 360 degrees over 800 ms, then snaps back to 0; the flag is only
                // checked between passes.
                await searchBtn.RotateTo(360, 800, Easing.Linear);
                await searchBtn.RotateTo(0, 0);
            }

            synced = false;
        }
    }
}
