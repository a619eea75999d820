/*
 * Event handlers for the message page's attachment controls: taking or picking media, sharing the
 * current location, clearing a pending attachment, tapping a message to delete or translate it,
 * and scrolling the list. The handlers share page state: attachmentFileName, locationData, the
 * isImage/isLocation/isAudio/isVideo flags and the per-action completion flags. Each picker stores
 * a fresh GUID name before its upload, and clearing the selected panel resets all of that state.
 */
using System;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using Plugin.Geolocator.Abstractions;
using System.Threading.Tasks;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
        private async void cameraBtn_Clicked(object sender, EventArgs e)
        {
            // The completion flag is restored here only when nothing is returned; after a
            // successful pick it stays false past this method.
            cameraCompleted = false;
            animateCamera();
            attachmentFileName = Guid.NewGuid().ToString();
            // The camera passes true as the third argument, and the gallery handler passes false.
            MultimediaModel media = await DependencyService.Get<IMultimediaUtil>().uploadImage(attachmentFileName, false, true);
            // When no media is returned, the name is cleared so that a later send does not use it.
            if (media == null)
            {
                cameraCompleted = true;
                attachmentFileName = null;
                return;
            }
            await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(media.FileBytes, attachmentFileName, false, false, this);
        }

        private async void imageBtn_Clicked(object sender, EventArgs e)
        {
            galleryCompleted = false;
            animateGallery();
            attachmentFileName = Guid.NewGuid().ToString();
            MultimediaModel media = await DependencyService.Get<IMultimediaUtil>().uploadImage(attachmentFileName, false, false);
            if (media == null)
            {
                galleryCompleted = true;
                attachmentFileName = null;
                return;
            }
            // A video keeps the same GUID with ".mp4" added, and isVideo is passed on so the
            // upload treats it as video.
            if (media.FileType == "video")
            {
                isVideo = true;
                attachmentFileName = attachmentFileName + ".mp4";
            }
            else
            {
                isVideo = false;
            }
            await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(media.FileBytes, attachmentFileName, false, isVideo, this);
        }

        private async void MessageListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var message = (MessagesModel)e.Item;
            // The delete and translate checks are independent, so with both enabled a tapped
            // message is removed and also translated.
            if (deleteEnabled)
            {
                new MessagesController().RemoveMessage(message.ID, message.Key, (MessagesViewModel)BindingContext);
            }
            if (translateEnabled)
            {
                animateTranslate();
                translatingPanel.IsVisible = true;
                // translate is called synchronously below, so this short wait gives the panel a
                // chance to appear before it runs.
                await Task.Delay(200);
                var targetLanguage = (LanguageModel)target.SelectedItem;
                translateCompleted = false;
                TranslateModel translation = translate(message.Message);
                translateCompleted = true;
                translatingPanel.IsVisible = false;
                // DisplayAlert returns true only for the "Dinle" button, which speaks the
                // translation in the selected target language.
                if (await DisplayAlert("", translation.Text, "Dinle", "Kapat"))
                {
                    playText(translation.Text, targetLanguage.Code);
                }
            }
        }

        private async void locationBtn_Clicked(object sender, EventArgs e)
        {
            animateLocation();
            Position position = await GetCurrentLocation();
            if (position != null)
            {
                double latitude = position.Latitude;
                double longitude = position.Longitude;
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                selectedAttachment.Source = "fakelocation.png";
                // Clearing the file name makes the location replace any image chosen earlier.
                attachmentFileName = null;
                // Commas are replaced so that locales using a decimal comma still give dots, for
                // example 41,0082 becomes 41.0082.
                locationData = "{ Lat: " + latitude.ToString().Replace(",", ".") + ", Lng: " + longitude.ToString().Replace(",", ".") + "  }";
                isImage = false;
                isLocation = true;
            }
        }

        private async void closeSelectedPanelBtn_Clicked(object sender, EventArgs e)
        {
            await closeSelectedPanelBtn.RotateTo(360, 200);
            // Snapping back to 0 lets the next 360-degree spin play again.
            await closeSelectedPanelBtn.RotateTo(0, 0);
            selectedPanel.IsVisible = false;
            msgInput.IsVisible = true;
            attachmentBtn.IsVisible = true;
            microphoneBtn.IsVisible = true;
            isImage = false;
            isLocation = false;
            isAudio = false;
            attachmentFileName = null;
            locationData = null;
            audioFileName = null;
        }

        private async void scrollToBottom(bool timeOutRequired)
        {
            if (timeOutRequired)
            {
                await Task.Delay(200);
            }
            // LastOrDefault returns null when the list is empty, and that null is passed to
            // ScrollTo.
            object lastItem = MessageListView.ItemsSource.Cast<object>().LastOrDefault();
            // Scrolling is animated only when the delay was requested.
            MessageListView.ScrollTo(lastItem, ScrollToPosition.End, timeOutRequired);
        }

        private async void attachmentBtn_Clicked(object sender, EventArgs e)
        {
            msgInput.Unfocus();
            attachmentPanel.IsVisible = true;
            await attachmentBtn.RotateTo(360, 200);
            await attachmentPanel.FadeTo(1, 10);
            await attachmentPanel.ScaleTo(1, 200);
            // Both buttons are reset to 0 so their next rotation animates again.
            await atCloseBtn.RotateTo(0, 0);
            await attachmentBtn.RotateTo(0, 0);
        }
    }
}
