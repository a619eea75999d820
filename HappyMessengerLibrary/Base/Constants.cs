/*
 * Holds shared configuration, the signed-in user's identity and group flags as static state.
 */
using System;
using System.Collections.Generic;

namespace HappyMessengerLibrary.Base
{
    public static class Constants
    {
        public static string SERVER = (Environment.GetEnvironmentVariable("HAPPYMESSENGER_SERVER") ?? "http://127.0.0.1:5000/").TrimEnd('/') + "/";
        public static string DATABASEURL => SERVER + "db/";
        public static string STORAGEURL => SERVER + "v0/b/happymessenger/o/";
        public static string WEBAPIURL => SERVER;
        public static string TASKATTACHMENTURI => STORAGEURL + "Attachments%2F";

        /// <summary>
        /// Set by App at start-up and by ProfileController after login; null until then.
        /// </summary>
        public static string USERPHONENUMBER;
        public static string USERDISPLAYNAME;
        public static string CURRENTWINDOW;

        public const int ISNOTGROUP = 0;
        public const int ISGROUP = 1;

        public static readonly IEnumerable<string> BadWords = new[] { "salak", "aptal", "gerizekalı", "ahmak", "dangalak", "şerefsiz" };
    }
}
