/*
 * Gives each controller a Firebase client for the database URL and a web API helper, plus
 * shortcuts to the shared SQLite instance and the current user held in Constants.
 */
using Firebase.Xamarin.Database;
using HappyMessengerLibrary.Base;

namespace HappyMessengerLibrary.Controllers
{
    public class BaseController
    {
        /// <summary>
        /// Built when the controller is created, so DATABASEURL is read at that moment.
        /// </summary>
        protected FirebaseClient _client = new FirebaseClient(Constants.DATABASEURL);
        protected WebAPIHelper _webAPI = new WebAPIHelper();

        protected SqliteDatabase _sqlite => SqliteDatabase.Instance;
        protected string _userPhoneNumber => Constants.USERPHONENUMBER;
        protected string _userName => Constants.USERDISPLAYNAME;
    }
}
