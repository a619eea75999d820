/*
 * A Xamarin.Forms page that lets the user type one text, tick several contacts and send that text
 * to each of them as a separate direct message. The constructor asks ContactsController to load
 * contacts for this page, and the tap handler then reads BindingContext as a ContactsViewModel.
 * Taps toggle a contact in selectedItems and set the matching list entry's Selected flag. The send
 * button validates the form, shows a pulsing loading panel while animateStarted is true, and sends
 * one MessagesModel per selected contact. It then refreshes the chats view and removes this page
 * from navigation.
 */
using HappyMessengerLibrary.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.ViewModels;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiMessageView : ContentPage
    {
        /// <summary>
        /// Set to true only while a send is running; it blocks repeat sends and is the loop
        /// condition for animate().
        /// </summary>
        bool animateStarted = false;

        /// <summary>
        /// Contacts chosen for sending, compared by PhoneNumber when tapped.
        /// </summary>
        ObservableCollection<ListModel> selectedItems = new ObservableCollection<ListModel>();

        public MultiMessageView()
        {
            InitializeComponent();

            // On Android the input gets a transparent background and white text.
            if (Device.RuntimePlatform == "Android")
            {
                multiMessageInput.BackgroundColor = Color.Transparent;
                multiMessageInput.TextColor = Color.White;
            }

            multiMessageInput.Focus();

            loadContacts();

            bindEvents();
        }

        void bindEvents()
        {
            ContactsListView.ItemTapped += ContactsListView_ItemTapped;
            sendBtn.Clicked += SendBtn_Clicked;
        }

        void ContactsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var list = ((ContactsViewModel)BindingContext).List;
            var item = (ListModel)e.Item;

            // Membership is decided by phone number, so a second tap on the same contact deselects
            // it.
            if (selectedItems.Where(x => x.PhoneNumber == item.PhoneNumber).Count() == 0)
            {
                selectedItems.Add(item);
                // The entry in the view model's list is found by phone number and its Selected
                // flag is set, so the list shows the choice.
                list.Where(x => x.PhoneNumber == item.PhoneNumber).FirstOrDefault().Selected = true;
            }
            else
            {
                selectedItems.Remove(item);
                list.Where(x => x.PhoneNumber == item.PhoneNumber).FirstOrDefault().Selected = false;
            }
        }

        void SendBtn_Clicked(object sender, EventArgs e)
        {
            sendMessages();
        }

        void loadContacts()
        {
            ContactsController controller = new ContactsController();

            controller.GetContacts(this, false);
        }

        async void sendMessages()
        {
            // While a send is in progress, further button clicks do nothing.
            if (!animateStarted)
            {
                string msg = multiMessageInput.Text;

                // Both checks always run so both fields can be highlighted at once; empty text
                // with no contacts gives 2 and turns both red.
                int validationError = 0;

                if (string.IsNullOrEmpty(msg))
                {
                    validationError++;
                    multiMessageInput.BackgroundColor = Color.Red;
                }
                else
                {
                    multiMessageInput.BackgroundColor = Color.Default;
                }

                if (selectedItems.Count < 1)
                {
                    validationError++;
                    chooseLabel.BackgroundColor = Color.Red;
                }
                else
                {
                    chooseLabel.BackgroundColor = Color.Default;
                }

                if (validationError > 0)
                {
                    animateStarted = false;
                    await DisplayAlert("Hata", "Formda hatalar var.", "Tamam");
                }
                else
                {
                    loadingPanel.IsVisible = true;
                    animateStarted = true;

                    // animate() is not awaited, so the fade loop runs alongside the sends and
                    // stops once animateStarted goes back to false.
                    animate();

                    // One message per contact: Key and To are both the contact's number, and IsMe
                    // and Readed mark it as the user's own, already-read message.
                    foreach (var item in selectedItems)
                    {
                        MessagesModel model = new MessagesModel();
                        model.AudioFile = null;
                        model.Date = DateTime.Now;
                        model.From = Constants.USERPHONENUMBER;
                        model.GroupID = Guid.Empty;
                        model.ID = Guid.NewGuid();
                        model.ImageFile = null;
                        model.IsAudio = false;
                        model.IsGroup = Constants.ISNOTGROUP;
                        model.IsImage = false;
                        model.IsLocation = false;
                        model.IsMe = true;
                        model.IsVideo = false;
                        model.Key = item.PhoneNumber;
                        model.LocationData = null;
                        model.Message = msg;
                        model.Readed = true;
                        model.To = item.PhoneNumber;
                        model.VideoFile = null;

                        MessagesController controller = new MessagesController();

                        controller.SendMessage(model, null, null);
                    }

                    animateStarted = false;
                    loadingPanel.IsVisible = false;

                    await DisplayAlert("", "Mesajlar Gönderildi", "Tamam");

                    // The chats list is refreshed on the main thread through the static
                    // _refreshable only when it is set, and any exception here is swallowed.
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (ChatsView._refreshable != null)
                            {
                                ChatsView._refreshable.refresh();
                            }
                        });
                    }
                    catch { }

                    // The page is removed from the stack only after the success alert has been
                    // dismissed.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.RemovePage(this);
                    });
                }
            }
        }

        async void animate()
        {
            // Each cycle fades the panel in over 250 ms and then snaps it back to transparent; any
            // exception ends the loop.
            while (animateStarted)
            {
                try
                {
                    await loadingPanel.FadeTo(1, 250);
                    await loadingPanel.FadeTo(0, 0);
                }
                catch { break; }
            }
        }
    }
}
