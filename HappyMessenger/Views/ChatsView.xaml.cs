/*
 * Shows the chat list page and loads chat data in the background through a MessagesController,
 * which receives this page for both of its page arguments. Toolbar buttons push other pages.
 * Tapping a chat either opens a platform-specific message page or, while delete mode is on, asks
 * for confirmation and removes that chat's messages by a key. The static _refreshable lets other
 * code reach the page to reload it via refresh. On construction, static fields set beforehand
 * (_isGroup, _from, _groupID, _tab) decide whether to jump straight to a chat or task page, and
 * _isGroup is reset to -1 after use.
 */
using System;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatsView : ContentPage, IRefreshable
    {
        public ChatsView()
        {
            InitializeComponent();
            // Set before loading and navigation start, so other code can call refresh on the most
            // recently built page; each new ChatsView overwrites it.
            ChatsView._refreshable = this;
            // The first load passes false, unlike refresh, which passes true.
            loadChatMessages(false);

            bindEvents();
            // This is async void, so the constructor returns before its delayed navigation
            // completes.
            goFromNotification();
        }
        public static IRefreshable _refreshable;
        /// <summary>
        /// Delete_Clicked toggles this together with deletePanel's visibility, and ItemTapped reads
        /// it to choose between deleting a chat and opening it.
        /// </summary>
        private bool deleteEnabled = false;

        private void bindEvents()
        {
            translate.Clicked += Translate_Clicked;
            multimessage.Clicked += Multimessage_Clicked;
            mobilecard.Clicked += Mobilecard_Clicked;
            ChatListView.ItemTapped += ChatListView_ItemTapped;
            settings.Clicked += Settings_Clicked;
            search.Clicked += Search_Clicked;
            delete.Clicked += Delete_Clicked;
        }

        private void Translate_Clicked(object sender, EventArgs e){
            Navigation.PushAsync(new TranslateView());
        }

        private void Multimessage_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MultiMessageView());
        }

        private void Mobilecard_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MobileCardView());
        }

        private async void ChatListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (deleteEnabled)
            {
                var answer = await this.DisplayAlert("", "Seçtiğiniz mesajlar silinecek devam edilsin mi?", "Evet", "Hayır");
                if (answer)
                {
                    var chatItem = (HappyMessengerLibrary.Models.ListModel)e.Item;
                    MessagesController _messageController = new MessagesController();

                    String from = "";

                    // Group chats are keyed by their Guid ID as a string and one-to-one chats by
                    // phone number; that key goes to RemoveKeyMessages along with this page.
                    if (chatItem.IsGroup != Constants.ISNOTGROUP)
                    {
                        from = chatItem.ID.ToString();

                    }
                    else
                    {
                        from = chatItem.PhoneNumber;
                    }
                    _messageController.RemoveKeyMessages(from, this);
                    
                }
            }
            else
            {
                // Both message pages read the tapped item from a static field, so it must be
                // assigned before the page is constructed and pushed.
                if (Device.RuntimePlatform == "Android")
                {
                    MessagesView._messageData = (HappyMessengerLibrary.Models.ListModel)e.Item;
                    await this.Navigation.PushAsync(new MessagesView());
                }
                else
                {
                    MessagesIOSView._messageData = (HappyMessengerLibrary.Models.ListModel)e.Item;
                    await this.Navigation.PushAsync(new MessagesIOSView());
                }
            }
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SettingsView());
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            // Hiding runs the scale and fade to 0 before clearing IsVisible, so the animation can
            // be seen. Showing sets IsVisible first and then animates to 1. Each step takes 100
            // ms, so a toggle takes about 200 ms.
            if (deletePanel.IsVisible)
            {
                await deletePanel.ScaleTo(0, 100);
                await deletePanel.FadeTo(0, 100);

                deletePanel.IsVisible = false;
                this.deleteEnabled = false;
            }
            else
            {
                this.deleteEnabled = true;
                deletePanel.IsVisible = true;
                await deletePanel.ScaleTo(1, 100);
                await deletePanel.FadeTo(1, 100);
            }
        }
        private async void Search_Clicked(object sender, EventArgs e)
        {
            // This follows the same toggle pattern as Delete_Clicked, but closing also clears
            // searchBar.Text.
            if (searchBarPanel.IsVisible)
            {
                await searchBarPanel.ScaleTo(0, 100);
                await searchBarPanel.FadeTo(0, 100);

                searchBarPanel.IsVisible = false;
                searchBar.Text = string.Empty;
            }
            else
            {
                searchBarPanel.IsVisible = true;
                await searchBarPanel.ScaleTo(1, 100);
                await searchBarPanel.FadeTo(1, 100);
            }
        }

        private void loadChatMessages(bool justSqlite)
        {
            // Runs off the UI thread; the controller gets this page twice plus the flag.
            Task.Run(() =>
            {
                MessagesController _messageController = new MessagesController();

                _messageController.LoadChatMessages(this, this, justSqlite);

            });

        }

        public void refresh()
        {
            // This is the IRefreshable entry point, and it reloads with justSqlite set to true.
            Task.Run(() =>
            {

                loadChatMessages(true);

            });
        }
        /// <summary>
        /// Navigation request read by goFromNotification: -1 means none, 0 opens a one-to-one chat
        /// with _from, 1 opens group _groupID, and 2 opens TaskDetailView using _groupID and _tab.
        /// </summary>
        public static int _isGroup = -1;
        public static string _from = null;
        public static System.Guid _groupID = System.Guid.Empty;
        public static string _tab = null;

        async void goFromNotification()
        {
            try
            {
                if (_isGroup == 0)
                {


                    // The title comes from getDisplayName, with _from also passed as the last
                    // argument. ID stays Guid.Empty because this chat is keyed by phone number.
                    HappyMessengerLibrary.Models.ListModel data = new HappyMessengerLibrary.Models.ListModel();
                    data.IsGroup = Constants.ISNOTGROUP;
                    data.PhoneNumber = _from;
                    data.Title = new ContactsController().getDisplayName(_from, Constants.ISNOTGROUP, _from);
                    data.ID = System.Guid.Empty;

                    if (Device.RuntimePlatform == "Android")
                    {
                        MessagesView._messageData = data;
                        // Waits 200 ms after setting the static data before pushing the page.
                        await Task.Delay(200);

                        await this.Navigation.PushAsync(new MessagesView());
                    }
                    else
                    {
                        MessagesIOSView._messageData = data;
                        await Task.Delay(200);
                        await this.Navigation.PushAsync(new MessagesIOSView());
                    }
                    
                    // Resetting to -1 right after a branch means the later checks for 1 and 2
                    // fail, so at most one page is pushed per call, and a later ChatsView does not
                    // repeat the jump.
                    _isGroup = -1;
                    data = null;
                }

                if (_isGroup == 1)
                {
                    HappyMessengerLibrary.Models.ListModel data = new HappyMessengerLibrary.Models.ListModel();
                    data.IsGroup = Constants.ISGROUP;
                    data.PhoneNumber = null;
                    // The group title lookup uses the Guid string as key and passes "Grup" as the
                    // final argument.
                    data.Title = new ContactsController().getDisplayName(_groupID.ToString(), Constants.ISGROUP, "Grup");
                    data.ID = _groupID;

                    if (Device.RuntimePlatform == "Android")
                    {
                        MessagesView._messageData = data;
                        await Task.Delay(200);

                        await this.Navigation.PushAsync(new MessagesView());
                    }
                    else
                    {
                        MessagesIOSView._messageData = data;
                        await Task.Delay(200);

                        await this.Navigation.PushAsync(new MessagesIOSView());
                    }
                    _isGroup = -1;
                    data = null;
                }

                if (_isGroup == 2)
                {
                    
                    // _groupID is reused as the task ID. The task page takes its data from
                    // statics, and null is passed to its constructor.
                    TaskDetailView._taskID = _groupID;
                    TaskDetailView._tab = _tab;

                    await Task.Delay(200);

                    await this.Navigation.PushAsync(new TaskDetailView(null));

                    _isGroup = -1;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
