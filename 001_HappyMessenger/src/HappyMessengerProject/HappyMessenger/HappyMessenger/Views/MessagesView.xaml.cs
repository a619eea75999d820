using HappyMessenger.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
    }
}
