/*
 * Handles the translate panel toggle, a blinking "translating" indicator, reading the device
 * position and checking whether the chat's contact is disabled. Showing the translate panel also
 * hides the delete panel, so only one of them is open at a time. The blink loop is driven by
 * translateCompleted, and results are passed back through fields such as locationCompleted and
 * isDisabledUser.
 */
#region "Header"

using System;
using Xamarin.Forms;
using HappyMessenger.CustomControls;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Controllers;
using System.Threading.Tasks;

#endregion

namespace HappyMessenger.Views
{
	public partial class MessagesIOSView : MessagePage, IRefreshable, IImageRefreshor
    {
        #region Buttons

        async void OnSendTranslateButtonClicked(object sender, EventArgs e)
        {
            msgInput.Unfocus();

            if (translatePanel.IsVisible) //hide
            {
                // Scale and fade run one after the other, 100 ms each, and IsVisible is cleared
                // only afterwards so the panel stays rendered while it shrinks.
                await translatePanel.ScaleTo(0, 100);
                await translatePanel.FadeTo(0, 100);
                translatePanel.IsVisible = false;
                translateEnabled = false;
                isSendTranslateSwitch.IsToggled = false; //change button if click elsewhere
            }
            else //show
            {
                translateEnabled = true;
                // The panel must be visible before scaling up, or the animation would play on a
                // hidden view.
                translatePanel.IsVisible = true;
                await translatePanel.ScaleTo(1, 100);
                await translatePanel.FadeTo(1, 100);
                await deletePanel.ScaleTo(0, 100);
                await deletePanel.FadeTo(0, 100);
                deletePanel.IsVisible = false;
                deleteEnabled = false;
              
            }
        }

      
        #endregion

        #region Animations


        async void TranslateAnimation()
        {
            // Each pass fades out over 250 ms and then snaps back to opaque, giving a blink; if
            // translateCompleted is already true, nothing animates.
            while (!translateCompleted)
            {
                await translatingPanel.FadeTo(0, 250);
                await translatingPanel.FadeTo(1, 0);
            }
        }


        #endregion

        #region Location

        /// <summary>
        /// Prefers the cached last position; otherwise asks for a fresh fix, and on disabled
        /// services or any exception it alerts the user and returns null.
        /// </summary>
        async Task<Plugin.Geolocator.Abstractions.Position> GetCurrentLocationAsync()
        {
            Plugin.Geolocator.Abstractions.Position position = null;

            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 100;

                position = await locator.GetLastKnownLocationAsync();

                if (position != null)
                {
                    locationCompleted = true;
                    return position;
                }

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    //not available or enabled
                    await DisplayAlert("Hata", "Konumunuz kapalı!", "Tamam");
                    locationCompleted = true;
                    return null;
                }

                // Waits up to 20 seconds with no cancellation token and asks for heading too.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);
            }
            catch (Exception)
            {
                await DisplayAlert("Hata", "Konum bilginiz alınamadı lütfen daha sonra tekrar deneyin.", "Tamam");
                locationCompleted = true;
                return null;
            }

            if (position == null)
            {
                locationCompleted = true;
                return null;
            }

            return position;
        }
        #endregion //LOCATION

        #region Disable User

        async void CheckDisabledUser()
        {
            // Because the method is async void, callers cannot await it, so isDisabledUser changes
            // only after this call completes.
            var isDisabled = await new ContactsController().IsDisabled(_messageData.PhoneNumber);

            if (isDisabled)
                isDisabledUser = true;
            else
                isDisabledUser = false;
        }

        #endregion //USER IS DISABLED
    }
}
