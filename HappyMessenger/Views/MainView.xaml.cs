/*
 * Sets up the tabbed main screen: it applies the bar colours, then registers and subscribes the
 * user's phone number through the platform's INotificationHelper. On iOS it also sets the tab
 * icons.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : TabbedPage
    {
        public MainView()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Geri");
            this.BarBackgroundColor = Color.FromHex("#f3562d");
            this.BarTextColor = Color.White;

            // Registration runs before subscription, and both use the same stored phone number.
            DependencyService.Get<INotificationHelper>().RegisterFCM(Constants.USERPHONENUMBER);
            DependencyService.Get<INotificationHelper>().Subscribe(Constants.USERPHONENUMBER);
            if (Device.RuntimePlatform == Device.iOS)
            {
                ChatsPage.Icon = "chats.png";
                ContactsPage.Icon = "contacts.png";
                TasksPage.Icon = "tasks.png";
            }
        }
    }
}
