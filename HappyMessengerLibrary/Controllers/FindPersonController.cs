/*
 * Looks up people by phone number: the number is wrapped as one named parameter, converted to
 * JSON, and passed to the base controller's web API helper, which returns the matches.
 */
using System.Collections.Generic;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Models.BindingModels;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;
using HappyMessengerLibrary.Utils;

namespace HappyMessengerLibrary.Controllers
{
    public class FindPersonController : BaseController
    {
        public List<PhoneLookupModel> FindPerson(string phoneNumber)
        {
            var converter = new Parameter2Json();
            // The parameter name is the key the endpoint receives; the number is passed unchanged,
            // with no format check here.
            var requestParameters = new List<RequestParameters>
            {
                 new RequestParameters {Name = "phoneNumber", Value = phoneNumber}
            };
            JObject jsonParameters = converter.ConvertData(requestParameters);
            // The address is built by plain concatenation, so WEBAPIURL must supply its own
            // trailing separator.
            return _webAPI.GetList<PhoneLookupModel>(Constants.WEBAPIURL + "FindPerson/FindPersonAll", jsonParameters);
        }
    }
}
