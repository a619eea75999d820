/*
 * Requests a translation from the web API; when the call fails, the returned TranslateModel
 * carries a failure message in Text.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;

namespace HappyMessengerLibrary.Controllers
{
    public class TranslateController : BaseController
    {
        public TranslateModel GetTranslatedModel(string text, string sourceLanguageCode, string targetLanguageCode)
        {
            try
            {
                return _webAPI.Post<TranslateModel>(Constants.WEBAPIURL + "Translate/GetTranslatedModel", new JObject { ["Text"] = text, ["Source"] = sourceLanguageCode, ["Target"] = targetLanguageCode });
            }
            catch
            {
                return new TranslateModel { Text = "Çeviri yapılamadı." };
            }
        }
    }
}
