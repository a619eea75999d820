/*
 * Handles the message page's panel animations, busy-indicator loops and message sending. Each
 * indicator loop spins or blinks one button until its matching flag field becomes true, and quits
 * as soon as an animation throws. Opening the delete panel also hides the translate panel and
 * turns off translated sending. Sending builds a message from the current input and attachment
 * fields, optionally translates the text, passes it to a controller with the bound view model,
 * then calls reset.
 */
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using System;
using Xamarin.Forms;
using HappyMessengerLibrary.ViewModels;

namespace HappyMessenger.Views
{
    public partial class MessagesView : MessagePage, IRefreshable, IImageRefreshor
    {
        private async void closeAttachments()
        {
            // Dismisses the keyboard before the panel closes; the three animations then run one
            // after another.
            msgInput.Unfocus();
            try
            {
                await atCloseBtn.RotateTo(-360, 100);
                await attachmentPanel.ScaleTo(0, 100);
                await attachmentPanel.FadeTo(0, 100);
            }
            catch { }

            // Runs even if an animation threw, because the empty catch swallows the error, so the
            // panel is always hidden.
            attachmentPanel.IsVisible = false;
        }

        private async void cameraAnimation()
        {
            while (!cameraCompleted)
            {
                try
                {
                    // One full turn takes 200 ms; the flag is checked only between turns, so the
                    // loop ends after the current turn finishes.
                    await cameraBtn.RotateTo(360, 200);
                    // Snaps back to 0 instantly so the next RotateTo(360) has a full turn to
                    // animate; without it, later calls would have nothing to rotate.
                    await cameraBtn.RotateTo(0, 0);
                }
                catch
                {
                    return;
                }
            }
        }

        private async void galleryAnimation()
        {
            while (!galleryCompleted)
            {
                try
                {
                    await imageBtn.RotateTo(360, 200);
                    await imageBtn.RotateTo(0, 0);
                }
                catch
                {
                    return;
                }
            }
        }

        private async void locationAnimation()
        {
            while (!locationCompleted)
            {
                try
                {
                    await locationBtn.RotateTo(360, 200);
                    await locationBtn.RotateTo(0, 0);
                }
                catch
                {
                    return;
                }
            }
        }

        private async void recordingAnimation()
        {
            while (!audioRecorded)
            {
                try
                {
                    // Fades out over 250 ms and then reappears at once, giving a blink that
                    // repeats until the flag is set.
                    await microphoneBtn.FadeTo(0, 250);
                    await microphoneBtn.FadeTo(1, 0);
                }
                catch
                {
                    return;
                }
            }
        }
        private async void uploadingAudioAnimation()
        {
            while (!audioUploaded)
            {
                try
                {
                    await microphoneBtn.RotateTo(360, 250);
                    await microphoneBtn.RotateTo(0, 0);
                }
                catch
                {
                    return;
                }
            }
        }

        private async void OnDeleteTapEvent(object sender, EventArgs e)
        {
            // Visibility decides the direction: a visible panel is closed, a hidden one is opened.
            if (deletePanel.IsVisible)
            {
                await deletePanel.ScaleTo(0, 100);
                await deletePanel.FadeTo(0, 100);
                deletePanel.IsVisible = false;
                deleteEnabled = false;
            }
            else
            {
                deleteEnabled = true;
                deletePanel.IsVisible = true;
                await deletePanel.ScaleTo(1, 100);
                await deletePanel.FadeTo(1, 100);


                // Opening delete mode also closes the translate panel and turns off translated
                // sending.
                await translatePanel.ScaleTo(0,100);
                await translatePanel.FadeTo(0, 100);
                translatePanel.IsVisible = false;
                translateEnabled = false;
                isSendTranslateSwitch.IsToggled = false;
            }
        }

        private async void OnSendTapEvent(object sender, EventArgs e)
        {
            // Disabled first to block a second tap while this send is being prepared.
            sendBtn.IsEnabled = false;
            // Blank text with no image, location, audio or video flag set means there is nothing
            // to send, so the button is turned back on.
            if (string.IsNullOrEmpty(msgInput.Text) && isImage == false && isLocation == false && isAudio == false && isVideo == false)
            {
                sendBtn.IsEnabled = true;
                return;
            }

            MessagesController msgController = new MessagesController();
            MessagesModel message = new MessagesModel();
            message.AudioFile = audioFileName;
            message.Date = DateTime.Now;
            message.From = HappyMessengerLibrary.Base.Constants.USERPHONENUMBER;
            message.FromName = HappyMessengerLibrary.Base.Constants.USERDISPLAYNAME;
            message.To = _messageData.PhoneNumber;
            message.GroupID = _messageData.ID;
            message.ID = Guid.NewGuid();
            // The same attachment name fills both ImageFile and VideoFile; IsImage and IsVideo
            // tell which one applies.
            message.ImageFile = attachmentFileName;
            message.IsAudio = isAudio;
            message.IsGroup = _messageData.IsGroup;
            message.IsImage = isImage;
            message.IsLocation = isLocation;
            message.IsMe = true;
            message.IsVideo = isVideo;
            message.LocationData = locationData;
            message.Message = msgInput.Text;
            message.Readed = true;
            message.VideoFile = attachmentFileName;

            if (isSendTranslateSwitch.IsToggled == true)
            {
                // The typed text is replaced by its translation before the message is handed on.
                message.Message = translate(message.Message).Text;
            }

            msgController.SendMessage(message, (MessagesViewModel)BindingContext, this);


            // Called after SendMessage returns, so the next message starts from fresh input and
            // attachment fields.
            reset();
        }

    }
}
