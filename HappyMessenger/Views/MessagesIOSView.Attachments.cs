/*
 * Handles the attachment controls of the iOS message page: taking or picking a photo or video,
 * attaching the current location, clearing a chosen attachment, opening the attachment panel and
 * scrolling the message list to its end. The camera and gallery handlers name the file with a new
 * GUID, ask IMultimediaUtil for the media, then pass its bytes to ResizeAndUploadImage with this
 * page as the last argument. All handlers share page fields (attachmentFileName, isVideo, isImage,
 * isLocation, isAudio, locationData, audioFileName), which closeSelectedPanelBtn_Clicked resets
 * together.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
    public partial class MessagesIOSView : MessagePage, IRefreshable, IImageRefreshor
    {
        private async void cameraBtn_Clicked(object sender, EventArgs e)
        {
            cameraCompleted = false;
            animateCamera();
            attachmentFileName = Guid.NewGuid().ToString();

            // The third argument is true here and false in the gallery handler. A null result ends
            // the flow: the completion flag is set back to true and the name cleared, so no stale
            // file name stays set.
            MultimediaModel result = await DependencyService.Get<IMultimediaUtil>().uploadImage(attachmentFileName, false, true);
            if (result == null)
            {
                cameraCompleted = true;
                attachmentFileName = null;
                return;
            }

            if (result.FileType == "video")
            {
                isVideo = true;
                // Videos get ".mp4" appended to the GUID name; images keep the bare GUID.
                attachmentFileName = attachmentFileName + ".mp4";
            }
            else
            {
                isVideo = false;
            }

            await DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(result.FileBytes, attachmentFileName, false, isVideo, this);
        }

        private async void imageBtn_Clicked(object sender, EventArgs e)
        {
            galleryCompleted = false;
            animateGallery();
            attachmentFileName = Guid.NewGuid().ToString();

            MultimediaModel result = await DependencyService.Get<IMultimediaUtil>().uploadImage(attachmentFileName, false, false);
            if (result == null)
            {
                galleryCompleted = true;
                attachmentFileName = null;
                return;
            }

            galleryCompleted = true;
            // Both lambdas are queued to the main thread in this order, so isVideo and the ".mp4"
            // name are set before the upload lambda reads them; the upload task is not awaited.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (result.FileType == "video")
                {
                    isVideo = true;
                    attachmentFileName = attachmentFileName + ".mp4";
                    return;
                }
                isVideo = false;
            });
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IMultimediaUtil>().ResizeAndUploadImage(result.FileBytes, attachmentFileName, false, isVideo, this);
            });
        }

        private async void locationBtn_Clicked(object sender, EventArgs e)
        {
            animateLocation();
            var position = await GetCurrentLocation();
            if (position != null)
            {
                double latitude = position.Latitude;
                double longitude = position.Longitude;
                closeAttachmentPanel();
                selectedPanel.IsVisible = true;
                attachmentBtn.IsVisible = false;
                microphoneBtn.IsVisible = false;
                selectedAttachment.Source = "fakelocation.png";
                attachmentFileName = null;
                // Replace turns a decimal comma from the current culture into a point, so a
                // latitude printed as 48,85 is stored as 48.85.
                locationData = "{ Lat: " + latitude.ToString().Replace(",", ".") + ", Lng: " + longitude.ToString().Replace(",", ".") + "  }";
                isImage = false;
                isLocation = true;
            }
        }

        private async void closeSelectedPanelBtn_Clicked(object sender, EventArgs e)
        {
            // A full turn followed by an instant reset to 0 lets the next click spin again from
            // the start.
            await closeSelectedPanelBtn.RotateTo(360, 200);
            await closeSelectedPanelBtn.RotateTo(0, 0);
            // Restores the text input and buttons and clears every attachment field, so no earlier
            // choice stays set.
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

        private async void scrollToEnd(bool requiredTimeout)
        {
            try
            {
                // The same flag adds a 200 ms wait and turns on the scroll animation.
                if (requiredTimeout)
                {
                    await Task.Delay(200);
                }
                // LastOrDefault yields null on an empty list; the empty catch swallows any failure
                // here, including a null ItemsSource.
                var lastItem = MessageListView.ItemsSource.Cast<object>().LastOrDefault();
                MessageListView.ScrollTo(lastItem, ScrollToPosition.End, requiredTimeout);
            }
            catch
            {
            }
        }

        private async void attachmentBtn_Clicked(object sender, EventArgs e)
        {
            msgInput.Unfocus();
            attachmentPanel.IsVisible = true;
            // The panel is made visible before it fades and scales in; both rotations are reset to
            // 0 afterwards so the next spin starts over.
            await attachmentBtn.RotateTo(360, 200);
            await attachmentPanel.FadeTo(1, 10);
            await attachmentPanel.ScaleTo(1, 200);
            await atCloseBtn.RotateTo(0, 0);
            await attachmentBtn.RotateTo(0, 0);
        }
    }
}
