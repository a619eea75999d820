/*
 * Builds the contact list shown on a page and keeps it in step with the Firebase database. It also
 * answers name lookups and manages blocked-user entries. GetContacts reads contacts, and
 * optionally groups, from SQLite on a background task, sorts them by title and binds a view model
 * on the main thread. It then hands that same collection to SyncContacts, which matches Firebase
 * profiles to device contacts by phone number, saves them locally, appends missing rows on the UI
 * thread and starts image downloads. The blocking methods read, write and delete children under a
 * "Blocked" path keyed by phone numbers.
 */
using Firebase.Xamarin.Database.Query;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using System.Linq;
using System.Collections.ObjectModel;

namespace HappyMessengerLibrary.Controllers
{
    public class ContactsController : BaseController
    {
        public static List<string> connections;
        /// <summary>
        /// Returns at once because the work runs on a pool thread. The page's BindingContext is set
        /// later, from the main thread.
        /// </summary>
        public void GetContacts(ContentPage _pageReference, bool includeGroups = false)
        {
            Task.Run(() =>
            {
                ContactsViewModel viewModel = new ContactsViewModel();
                ObservableCollection<ListModel> list = new ObservableCollection<ListModel>();
                List<ContactsModel> contacts = _sqlite.GetItems<ContactsModel>();
                // Every local contact becomes a row marked as read, with its image looked up by
                // phone number.
                list = new ObservableCollection<ListModel>(contacts.Select(x => new ListModel { Title = x.DisplayName, Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.PhoneNumber), IsGroup = Constants.ISNOTGROUP, PhoneNumber = x.PhoneNumber, Summary = x.Status, Readed = true }).ToList());
                if (includeGroups)
                {
                    List<GroupsModel> groups = _sqlite.GetItems<GroupsModel>();
                    // Group rows carry no phone number, and their image is looked up by the group
                    // ID string instead.
                    list = new ObservableCollection<ListModel>(list.Concat(new ObservableCollection<ListModel>(groups.Select(x => new ListModel { Title = x.GroupName, Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.ID.ToString()), IsGroup = Constants.ISGROUP, PhoneNumber = null, ID = x.ID, Summary = "", Readed = true }))).AsEnumerable());
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only this initial list is sorted by title. Rows that SyncContacts adds later
                    // are appended at the end.
                    viewModel.List = new ObservableCollection<ListModel>(list.OrderBy(x => x.Title).ToList());
                    // SyncContacts is not awaited. It gets the same collection instance that is
                    // bound below, so its later additions appear on the page.
                    SyncContacts(viewModel.List, includeGroups);
                    _pageReference.BindingContext = viewModel;
                });
            });
        }
        /// <summary>
        /// Being async void, callers cannot await completion. Any exception from the awaited task
        /// is caught and ignored, which ends the sync.
        /// </summary>
        public async void SyncContacts(ObservableCollection<ListModel> observableReference, bool includeGroups = false)
        {
            try
            {
                await Task.Run(async () =>
                {
                    List<ContactsModel> phoneContacts = DependencyService.Get<IContactUtil>().GetContacts();
                    // Reads every child under "Profile", using each child key as the profile's
                    // phone number.
                    var contacts = (await _client.Child("Profile").OnceAsync<ContactsModel>()).ToList();
                    foreach (var item in contacts)
                    {
                        // Keeps only profiles whose key equals a device contact's phone number
                        // exactly, as a string comparison. The device's display name replaces the
                        // profile's.
                        if (phoneContacts.Where(x => x.PhoneNumber == item.Key).Count() > 0)
                        {
                            item.Object.DisplayName = phoneContacts.Where(x => x.PhoneNumber == item.Key).FirstOrDefault().DisplayName;
                            _sqlite.SaveItem(item.Object);
                            // The bound collection is changed only on the main thread. The
                            // phone-number check stops rows that GetContacts already loaded from
                            // being added twice.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (observableReference.Where(x => x.PhoneNumber == item.Key).Count() == 0)
                                {
                                    observableReference.Add(new ListModel { Title = phoneContacts.Where(x => x.PhoneNumber == item.Key).FirstOrDefault().DisplayName, Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(item.Object.PhoneNumber), IsGroup = Constants.ISNOTGROUP, PhoneNumber = item.Object.PhoneNumber, Summary = item.Object.Status, Readed = true });
                                }
                            });
                            item.Object.DisplayName = phoneContacts.Where(x => x.PhoneNumber == item.Key).FirstOrDefault().DisplayName;
                            var contactSave = item.Object;
                            contactSave.DisplayName = phoneContacts.Where(x => x.PhoneNumber == item.Key).FirstOrDefault().DisplayName;
                            // Not awaited. It writes the contact under the current user's number,
                            // "Contacts" and the key, joined with backslashes.
                            _client.Child(_userPhoneNumber + "\\" + "Contacts" + "\\" + item.Key).PutAsync(contactSave);
                            // Starts the image download without waiting for it.
                            downloadContactImage(item.Object.PhoneNumber);
                        }
                    }
                    if (includeGroups)
                    {
                        // Groups come from the current user's own "Groups" node, and each one is
                        // saved locally before its members are fetched.
                        var ownedGroups = (await _client.Child(_userPhoneNumber + "\\" + "Groups").OnceAsync<GroupsModel>()).ToList();
                        foreach (var group in ownedGroups)
                        {
                            _sqlite.SaveItem(group.Object);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Compares the row ID string with the Firebase key, so a group
                                // already loaded from SQLite is skipped.
                                if (observableReference.Where(x => x.ID.ToString() == group.Key.ToString()).Count() == 0)
                                {
                                    observableReference.Add(new ListModel { Title = group.Object.GroupName, Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(group.Object.ID.ToString()), IsGroup = Constants.ISGROUP, PhoneNumber = null, ID = group.Object.ID, Summary = null, Readed = true });
                                }
                            });
                            // Members are read one group at a time and saved to SQLite. No rows
                            // are added to the list for them.
                            var members = (await _client.Child("Groups" + "\\" + group.Object.ID.ToString() + "\\" + "GroupMembers").OnceAsync<GroupMembersModel>()).ToList();
                            foreach (var member in members)
                            {
                                _sqlite.SaveItem(member.Object);
                            }
                            downloadContactImage(group.Object.ID.ToString());
                        }
                    }
                });
            }
            catch
            {

            }
        }
        /// <summary>
        /// Resolves a title from SQLite. For example, a phone number with no Contacts row returns
        /// profileName, while a group key that is not a valid GUID makes Guid.Parse throw, and the
        /// catch returns "Grup".
        /// </summary>
        public string getDisplayName(string key, int isGroup, string profileName)
        {
            try
            {
                List<ContactsModel> sqlResult;
                string displayName;
                if (isGroup == Constants.ISNOTGROUP)
                {
                    sqlResult = _sqlite.GetQueriedItems<ContactsModel>("SELECT * FROM Contacts WHERE PhoneNumber = ?", key);
                    if (sqlResult.Count > 0)
                    {
                        displayName = sqlResult[0].DisplayName;
                    }
                    else
                    {
                        displayName = profileName;
                    }
                }
                else
                {
                    List<GroupsModel> groupResult = _sqlite.GetQueriedItems<GroupsModel>("SELECT * FROM Groups WHERE ID = ?", Guid.Parse(key));
                    if (groupResult.Count > 0)
                    {
                        displayName = groupResult[0].GroupName;
                    }
                    else
                    {
                        displayName = "Grup";
                    }
                }
                return displayName;
            }
            catch
            {
                return isGroup == Constants.ISNOTGROUP ? profileName : "Grup";
            }
        }
        /// <summary>
        /// The current user's number and name are always added as the first entry, followed by
        /// every locally stored contact.
        /// </summary>
        public List<ListModel> GetContactsExpectMe()
        {
            List<ListModel> result = new List<ListModel>();
            result.Add(new ListModel { PhoneNumber = _userPhoneNumber, Title = _userName });
            List<ContactsModel> contacts = _sqlite.GetItems<ContactsModel>();
            result.AddRange(contacts.Select(x => new ListModel { PhoneNumber = x.PhoneNumber, Title = x.DisplayName }));
            return result;
        }
        /// <summary>
        /// Returns true when phoneNumber is a key under the current user's Blocked node. A failed
        /// read returns false.
        /// </summary>
        public async Task<bool> IsDisabled(string phoneNumber)
        {
            try
            {
                var list = await _client.Child("Blocked\\" + _userPhoneNumber).OnceAsync<DisabledModel>();
                foreach (var item in list)
                {
                    if (item.Key == phoneNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Mirrors IsDisabled by checking the other user's Blocked node for the current user's
        /// number, so it reports whether that user has blocked the current one.
        /// </summary>
        public async Task<bool> IsDisabledMe(string phoneNumber)
        {
            try
            {
                var list = await _client.Child("Blocked\\" + phoneNumber).OnceAsync<DisabledModel>();
                foreach (var item in list)
                {
                    if (item.Key == _userPhoneNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Writes the model at Blocked\&lt;current user&gt;\&lt;model.PhoneNumber&gt;, which is the
        /// key IsDisabled looks for. Failures are swallowed and cannot be awaited by the caller.
        /// </summary>
        public async void DisableUser(DisabledModel model)
        {
            try
            {
                await _client.Child("Blocked\\" + _userPhoneNumber + "\\" + model.PhoneNumber).PutAsync(model);
            }
            catch
            {

            }

        }
        /// <summary>
        /// Deletes the same path that DisableUser writes, so IsDisabled returns false afterwards.
        /// </summary>
        public async void EnableUser(string phoneNumber)
        {
            try
            {
                await _client.Child("Blocked\\" + _userPhoneNumber + "\\" + phoneNumber).DeleteAsync();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Async void, so callers in SyncContacts start the download and continue without waiting
        /// for it.
        /// </summary>
        public async void downloadContactImage(string profileId)
        {
            await DependencyService.Get<IMultimediaUtil>().downloadProfileImage(profileId);
        }
    }
}
