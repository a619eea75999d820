/*
 * Reads phone entries from the Android contacts provider into ContactsModel objects for shared
 * code, registered through the DependencyService.
 */
using System.Collections.Generic;
using Android.Provider;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Utils;
using Xamarin.Forms;

[assembly: Dependency(typeof(ContactUtil))]
namespace HappyMessenger.Droid.Dependency
{
    public class ContactUtil : IContactUtil
    {
        public List<ContactsModel> GetContacts()
        {
            List<ContactsModel> contacts = new List<ContactsModel>();
            // Querying the Phone data table yields one row per phone number, so a contact with two
            // numbers appears twice with the same display name.
            string[] projection = { ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.Number };
            var cursor = Android.App.Application.Context.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, projection, null, null, null);
            while (cursor.MoveToNext())
            {
                // Numbers are normalised to digits with the country prefix, e.g. "0532 123 45 67"
                // becomes 5321234567 and then 905321234567.
                contacts.Add(new ContactsModel
                {
                    DisplayName = cursor.GetString(cursor.GetColumnIndex(projection[0])),
                    PhoneNumber = Util.GetCorrectPhoneFormat(cursor.GetString(cursor.GetColumnIndex(projection[1])))
                });
            }
            cursor.Close();
            return contacts;
        }
    }
}
