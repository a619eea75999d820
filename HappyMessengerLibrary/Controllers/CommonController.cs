/*
 * Sends the current user's feedback and fetches a barcode image for them through the web API.
 */
using System;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;

namespace HappyMessengerLibrary.Controllers
{
    public class CommonController : BaseController
    {
        public ResponseModel SendFeedback(string message)
        {
            try
            {
                return _webAPI.Post<ResponseModel>(Constants.WEBAPIURL + "Common/SendFeedback", new JObject { ["PhoneNumber"] = _userPhoneNumber, ["DisplayName"] = _userName, ["Message"] = message });
            }
            catch
            {
                // Any failure, network or parsing, yields ReturnCode 1 with a message for the user
                // instead of an exception.
                return new ResponseModel { ReturnCode = 1, DisplayMessage = "Sunucuya bağlanılamadı. Daha sonra tekrar deneyin." };
            }
        }

        public byte[] GetBarcode()
        {
            // The server returns the image as a Base64 string; unlike SendFeedback, errors here
            // reach the caller.
            return Convert.FromBase64String(_webAPI.Post<string>(Constants.WEBAPIURL + "Common/GetBarcode", new JObject { ["PhoneNumber"] = _userPhoneNumber }));
        }
    }
}
