using HappyMessenger.Models;
using HappyMessenger.Utilities;
using HappyMessenger.CustomControls;
using HappyMessenger.ViewModels;
using HappyMessenger.Controllers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static HappyMessenger.Utilities.GlobalVariables;
using HappyMessenger.Extensions;
using HappyMessenger.Effects;
using Telerik.XamarinForms.Input;
using HappyMessengerLibrary.Utilities;
using static HappyMessengerLibrary.Utilities.GlobalVariables;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
    }
}
