/*
 * Pushes a notification through the server's fcm/send endpoint to the topic named in the model.
 */
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HappyMessengerLibrary.Controllers
{
    public class NotificationController : BaseController
    {
        /// <summary>
        /// async void, so callers cannot await it, and every error is discarded: sending is
        /// fire-and-forget.
        /// </summary>
        public async void SendNotification(NotificationModel model)
        {
            try
            {
                JObject data = JObject.FromObject(model);
                // The nested message becomes a JSON string because push data values are strings;
                // MainActivity passes the MessageModel extra to saveJSONMessage.
                data["MessageModel"] = model.MessageModel == null ? null : JsonConvert.SerializeObject(model.MessageModel);
                // The visible title falls back from group name to task title to sender name.
                await _webAPI.PostAsync(Constants.SERVER + "fcm/send", new JObject
                {
                    ["to"] = "/topics/" + model.Topic,
                    ["data"] = data,
                    ["notification"] = new JObject { ["title"] = model.GroupName ?? model.TaskTitle ?? model.FromName, ["body"] = model.RawMessage }
                });
            }
            catch { }
        }
    }
}
