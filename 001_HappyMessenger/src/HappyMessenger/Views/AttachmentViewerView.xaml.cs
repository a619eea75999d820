using System;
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
            if (isProfile)
            {
                ToolbarItems.Remove(forwardImageBtn);
            }
            forwardImageBtn.Clicked += ForwardImageBtn_Clicked;
        }

        private void ForwardImageBtn_Clicked(object sender, EventArgs e)
        {
            ForwardView.isImage = true;
            ForwardView.isVideo = false;
            ForwardView.isAudio = false;
            ForwardView.attachmentFile = _imageFile.Trim();
            Navigation.PushAsync(new ForwardView());
        }
    }
}
