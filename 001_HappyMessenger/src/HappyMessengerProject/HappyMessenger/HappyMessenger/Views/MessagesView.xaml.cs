using HappyMessenger.CustomControls;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
    }
}
