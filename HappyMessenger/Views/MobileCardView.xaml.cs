using System.Threading.Tasks;
using HappyMessengerLibrary.Controllers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileCardView : ContentPage
    {
        public MobileCardView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that barcodeImage exists when the loaded bytes are
            // assigned.
            loadBarcode();
        }

        private void loadBarcode()
        {
            // Moves the GetBarcode call off the UI thread so the page stays responsive while it
            // runs.
            Task.Run(() =>
            {
                try
                {
                    CommonController commonController = new CommonController();
                    var barcode = commonController.GetBarcode();
                    // Image controls may only be changed on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        barcodeImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(barcode));
                    });
                }
                catch
                {
                    // Any exception from creating the controller or fetching the barcode ends here
                    // and shows an alert.
                    Device.BeginInvokeOnMainThread(() => DisplayAlert("Hata", "Sunucuya bağlanılamadı.", "Tamam"));
                }
            });
        }
    }
}
