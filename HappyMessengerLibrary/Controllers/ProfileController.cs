/*
 * Handles SMS verification and reads and writes user profiles in the Firebase database under
 * Profile\\ plus the phone number. Logging in and saving the user's own profile also update the
 * stored preferences and the static identity in Constants. Controllers created afterwards
 * therefore act as that user.
 */
using System.Threading.Tasks;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace HappyMessengerLibrary.Controllers
{
    public class ProfileController : BaseController
    {
        /// <summary>
        /// Blocks until the request completes; failures are ignored, so the caller gets no signal
        /// whether a code was sent.
        /// </summary>
        public void GenerateVerificationCode(string phoneNumber)
        {
            try
            {
                _webAPI.PostAsync(Constants.SERVER + "sms/send", new JObject { ["PhoneNumber"] = phoneNumber }).Wait();
            }
            catch { }
        }

        public ResponseModel ValidateSMS(string phoneNumber, string code)
        {
            try
            {
                // Network or parsing errors become ReturnCode 1.
                return _webAPI.Post<ResponseModel>(Constants.SERVER + "sms/validate", new JObject { ["PhoneNumber"] = phoneNumber, ["Code"] = code });
            }
            catch
            {
                return new ResponseModel { ReturnCode = 1, DisplayMessage = "Sunucuya bağlanılamadı." };
            }
        }

        public async Task<bool> DoLogin(string phoneNumber, string displayName)
        {
            try
            {
                // An existing profile keeps its status, and a first login gets the default status
                // text; number and name always come from the arguments.
                ProfileModel profile = await _client.Child("Profile\\" + phoneNumber).OnceSingleAsync<ProfileModel>() ?? new ProfileModel { Status = "Merhaba! Happy Messenger kullanıyorum." };
                profile.PhoneNumber = phoneNumber;
                profile.DisplayName = displayName;
                await _client.Child("Profile\\" + phoneNumber).PutAsync(profile);

                // Preferences and Constants change only after the remote write succeeded; a
                // failure returns false before reaching here.
                DependencyService.Get<ISharedPreferencesUtil>().WriteProfile(phoneNumber, displayName);
                Constants.USERPHONENUMBER = phoneNumber;
                Constants.USERDISPLAYNAME = displayName;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<ProfileModel> GetProfile(string phoneNumber, bool isMe = true)
        {
            ProfileModel profile = null;
            try
            {
                profile = await _client.Child("Profile\\" + phoneNumber).OnceSingleAsync<ProfileModel>();
            }
            catch { }

            // A missing or unreadable profile becomes a stub: the saved name for the current user,
            // the number itself for anyone else.
            profile = profile ?? new ProfileModel { PhoneNumber = phoneNumber, DisplayName = isMe ? _userName : phoneNumber };
            if (!isMe)
                profile.DisplayName = new ContactsController().getDisplayName(phoneNumber, Constants.ISNOTGROUP, profile.DisplayName);
            return profile;
        }

        public async Task<bool> SaveProfile(ProfileModel model)
        {
            try
            {
                await _client.Child("Profile\\" + model.PhoneNumber).PutAsync(model);
                // Only saving the user's own profile updates Constants and the stored preferences.
                if (model.PhoneNumber == _userPhoneNumber)
                {
                    Constants.USERDISPLAYNAME = model.DisplayName;
                    DependencyService.Get<ISharedPreferencesUtil>().WriteProfile(model.PhoneNumber, model.DisplayName);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
