using Xamarin.Forms;

using System;

using HappyMessenger.CustomControls;

using HappyMessengerLibrary.ViewModels;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessenger.Views
{
	#region MessagesIOSView
	/// <summary>
	/// Messages page used on iOS
	/// </summary>
	public partial class MessagesIOSView : MessagePage, IRefreshable, IImageRefreshor
	{
		#region Methods
		#region closeAttachmentPanel
		/// <summary>
		/// (private async void closeAttachmentPanel()) Close attachment pannel animation/function
		/// </summary>
		private async void closeAttachmentPanel()
		{
		    // Each step is awaited, so the close runs in sequence: spin, shrink, fade, about 300
		    // ms in all. IsVisible is cleared only after the fade, so the panel stays on screen
		    // while it animates.
		    msgInput.Unfocus();
		    // The button ends at -360; attachmentBtn_Clicked sets it back to 0 so the next close
		    // spins again.
		    await atCloseBtn.RotateTo(-360, 100); // animate close
		    await attachmentPanel.ScaleTo(0, 100); // Scale in to 0
		    await attachmentPanel.FadeTo(0, 100); // Fade in to 0
		    attachmentPanel.IsVisible = false; // make invisible
		}
		#endregion
		#region cameraAnimation
		/// <summary>
		/// camera button animation while the camera is busy
		/// </summary>
		private async void cameraAnimation()
		{
		    try
		    {
		        // Loops until cameraCompleted turns true. That happens in animateCamera, when the
		        // pick is cancelled, and in removeCameraAndGalleryAnimations. Any exception ends
		        // the loop silently.
		        while (!cameraCompleted)
		        {
		            await cameraBtn.RotateTo(360, 200);
		            // Snap back to 0 so the next RotateTo(360) has a full turn to animate. Left at
		            // 360, the next call would have nothing to rotate and the loop would spin
		            // without delay.
		            await cameraBtn.RotateTo(0, 0);
		        }
		    }
		    catch
		    {
		    }
		}
		#endregion
		#region galleryAnimation
		/// <summary>
		/// gallery button animation while the gallery is busy
		/// </summary>
		private async void galleryAnimation()
		{
		    try
		    {
		        // Same pattern as cameraAnimation, ended by galleryCompleted.
		        while (!galleryCompleted)
		        {
		            await imageBtn.RotateTo(360, 200);
		            await imageBtn.RotateTo(0, 0);
		        }
		    }
		    catch
		    {
		    }
		}
		#endregion
		#region locationAnimation
		/// <summary>
		/// location button animation while the location is busy
		/// </summary>
		private async void locationAnimation()
		{
		    try
		    {
		        // Same pattern, ended by locationCompleted. Every exit path in GetCurrentLocation
		        // that sets it stops this loop.
		        while (!locationCompleted)
		        {
		            await locationBtn.RotateTo(360, 200);
		            await locationBtn.RotateTo(0, 0);
		        }
		    }
		    catch
		    {
		    }
		}
		#endregion
		#region recordingAnimation
		/// <summary>
		/// microphone button blink animation until the audio is recorded
		/// </summary>
		private async void recordingAnimation()
		{
		    try
		    {
		        // Blinks until MicrophoneBtn_Clicked sets audioRecorded on the second tap.
		        while (!audioRecorded)
		        {
		            await microphoneBtn.FadeTo(0, 250);
		            // Fades out over 250 ms, then jumps straight back to full opacity.
		            await microphoneBtn.FadeTo(1, 0);
		        }
		    }
		    catch
		    {
		    }
		}
		#endregion
		#region uploadingAudioAnimation
		/// <summary>
		/// microphone button rotate animation until the audio is uploaded
		/// </summary>
		private async void uploadingAudioAnimation()
		{
		    try
		    {
		        // Spins until ImageUploadedRefresh sets audioUploaded in its audio branch.
		        while (!audioUploaded)
		        {
		            await microphoneBtn.RotateTo(360, 250);
		            await microphoneBtn.RotateTo(0, 0);
		        }
		    }
		    catch
		    {
		    }
		}
		#endregion
		#region sendTap
		/// <summary>
		/// send Msg button event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">parent</param>
		async void sendTap(object sender, EventArgs e)
		{
		    // Disabled first, so the button is off while the message is built. The empty-message
		    // path below turns it back on.
		    sendBtn.IsEnabled = false;
		    // There is nothing to send when the text is empty and no attachment flag is set.
		    if (String.IsNullOrEmpty(msgInput.Text) && !isImage && !isLocation && !isAudio && !isVideo)
		    {
		        sendBtn.IsEnabled = true;
		        return;
		    }
		    else
		    {
		        MessagesController controller = new MessagesController();
		        MessagesModel msg = new MessagesModel();
		        msg.AudioFile = audioFileName;
		        msg.Date = DateTime.Now;
		        msg.From = Constants.USERPHONENUMBER;
		        msg.FromName = Constants.USERDISPLAYNAME;
		        msg.To = _messageData.PhoneNumber;
		        msg.GroupID = _messageData.ID;
		        msg.ID = Guid.NewGuid();
		        // ImageFile and VideoFile both hold the same name; IsImage and IsVideo say which
		        // one applies.
		        msg.ImageFile = attachmentFileName;
		        msg.IsAudio = isAudio;
		        msg.IsGroup = _messageData.IsGroup;
		        msg.IsImage = isImage;
		        msg.IsLocation = isLocation;
		        msg.IsMe = true;
		        msg.IsVideo = isVideo;
		        msg.LocationData = locationData;
		        msg.Message = msgInput.Text;
		        msg.Readed = true;
		        msg.VideoFile = attachmentFileName;

		        // When the switch is on, the text is replaced by its translation from the source
		        // picker's language to the target picker's.
		        if (isSendTranslateSwitch.IsToggled)
		        {
		            msg.Message = translate(msg.Message).Text;
		        }

		        controller.SendMessage(msg, (MessagesViewModel)this.BindingContext, this);
		        // Clears the text and attachment state so the next message starts empty.
		        reset();
		    }
		}
		#endregion
		#region togglePanel
		/// <summary>
		/// (private async void togglePanel()) Toggle delete pannel animation/function
		/// </summary>
		private async void togglePanel()
		{
		    // Opening the delete panel closes the translate panel and turns off send-translation,
		    // so only one tap mode is active at a time.
		    msgInput.Unfocus();
		    if (deletePanel.IsVisible) // check if visibility is true then false or otherwise
		    {
		        await deletePanel.ScaleTo(0, 100); // Scale in to 0
		        await deletePanel.FadeTo(0, 100); // Fade in to 0
		        deletePanel.IsVisible = false; // make invisible
		        deleteEnabled = false; // Disable delete
		    }
		    else
		    {
		        // The flag is set before the animation, so taps on messages already delete while
		        // the panel is still growing.
		        deleteEnabled = true; // Enable delete
		        deletePanel.IsVisible = true; // make visible

		        await deletePanel.ScaleTo(1, 100); // Scale in to 1
		        await deletePanel.FadeTo(1, 100); // Fade in to 1

		        await translatePanel.ScaleTo(0, 100); // Scale in to 0
		        await translatePanel.FadeTo(0, 100); // Fade in to 0
		        translatePanel.IsVisible = false; // make invisible
		        translateEnabled = false; // Disable translate

		        isSendTranslateSwitch.IsToggled = false;
		    }
		}
		#endregion
		#endregion
	}
	#endregion
}
