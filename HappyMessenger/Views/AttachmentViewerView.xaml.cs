/*
 * Shows the image named by the static _imageFile, which must be set before the page is
 * constructed; a null value throws at Trim.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentViewerView : ContentPage
    {
        public static string _imageFile;
        public static bool isProfile;

        public AttachmentViewerView()
        {
            InitializeComponent();
            image.Source = _imageFile.Trim();
        }
    }
}
