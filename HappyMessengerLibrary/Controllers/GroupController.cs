/*
 * Keeps chat groups in step between the local SQLite store and the Firebase database, through the
 * inherited _sqlite, _client, _userPhoneNumber and _userName fields. Each group lives in three
 * kinds of remote node: the group node with a GroupMembers child keyed by phone number, a copy of
 * the group under each member's own phone-number node, and system messages written into a member's
 * Messages\{groupID}\Conversions node. Adding members, removing a member and deleting a group
 * first load the group from the local store with GetGroup and go ahead only when its Owner is the
 * current user. Leaving a group checks remote membership instead. The list-building methods read
 * Firebase and set a page's BindingContext to a CommonViewModel.
 */
using Firebase.Xamarin.Database;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace HappyMessengerLibrary.Controllers
{
    /// <summary>
    /// All state comes from the base controller, so each method works on whichever user and
    /// connections that base holds when it is called; the class adds only a private membership
    /// predicate.
    /// </summary>
    public class GroupController : BaseController
    {
        /// <summary>
        /// Writes the group locally, then remotely, then walks the members, and undoes what it can
        /// when a step throws. It returns true only when every write finished without an exception.
        /// The outer catch is reached only if the first local save throws, and nothing has been
        /// written by then.
        /// </summary>
        public async Task<bool> SaveGroup(GroupsModel groupModel, List<GroupMembersModel> groupMembers)
        {
            try
            {
                // Saving locally before any remote write lets both inner catch blocks undo the
                // local row when a Firebase call fails.
                _sqlite.SaveItem(groupModel);
                try
                {
                    // If this write throws, no member has been touched yet, so the catch at the
                    // bottom deletes only the local group row.
                    await _client.Child("Groups\\" + groupModel.ID).PutAsync(groupModel);

                    try
                    {
                        // Each member gets three writes: a local row, an entry under the group
                        // node and a copy of the group under the member's own node. For example,
                        // phone "5551" in group G is written to "Groups\G\GroupMembers\5551" and
                        // "5551\Groups\G".
                        foreach (GroupMembersModel member in groupMembers)
                        {
                            _sqlite.SaveItem(member);
                            await _client.Child("Groups\\" + groupModel.ID + "\\GroupMembers\\" + member.PhoneNumber).PutAsync(member);
                            await _client.Child(member.PhoneNumber + "\\Groups\\" + groupModel.ID).PutAsync(groupModel);

                            // Only members other than the current user get an "added to group"
                            // notification, so the creator is never notified of their own group.
                            if (member.PhoneNumber != _userPhoneNumber)
                            {
                                NotificationController notificationController = new NotificationController();
                                // The flag fields are strings here ("False", with IsGroup "1"),
                                // and Topic is the recipient's phone number, the same value as To.
                                notificationController.SendNotification(new NotificationModel()
                                {
                                    AudioFile = null,
                                    ImageFile = null,
                                    VideoFile = null,

                                    From = _userPhoneNumber,
                                    FromName = _userName,
                                    GroupID = groupModel.ID.ToString(),
                                    GroupName = groupModel.GroupName,
                                    IsAudio = "False",
                                    IsGroup = "1",
                                    IsImage = "False",
                                    IsLocation = "False",
                                    IsVideo = "False",
                                    LocationData = null,
                                    Message = null,
                                    MessageID = null,
                                    RawMessage = _userName + " sizi " + groupModel.GroupName + " grubuna ekledi.",
                                    Tab = null,
                                    TaskTitle = null,
                                    To = member.PhoneNumber,
                                    ToName = member.DisplayName,
                                    Topic = member.PhoneNumber,
                                });
                            }
                        }
                    }
                    catch
                    {
                        // Undoes a failed member step: local group and member rows, each member's
                        // copy of the group, then the group node. Every remote delete has its own
                        // empty catch, so one failed delete does not stop the rest. Rows and nodes
                        // that were never written are included in the deletes.
                        _sqlite.DeleteItem(groupModel);
                        foreach (GroupMembersModel member in groupMembers)
                        {
                            _sqlite.DeleteItem(member);
                            try { await _client.Child(member.PhoneNumber + "\\Groups\\" + groupModel.ID).DeleteAsync(); } catch { }
                        }
                        try { await _client.Child("Groups\\" + groupModel.ID).DeleteAsync(); } catch { }
                        return false;
                    }
                }
                catch
                {
                    // The remote group write failed before any member was written, so only the
                    // local group row needs removing.
                    _sqlite.DeleteItem(groupModel);
                    return false;
                }
            }
            catch
            { return false; }

            return true;
        }

        /// <summary>
        /// Looks only in the local Groups table, never in Firebase, and returns the first row whose
        /// ID matches or null. Callers that read Owner from the result throw when the group is not
        /// stored locally.
        /// </summary>
        public GroupsModel GetGroup(Guid groupID)
        {
            List<GroupsModel> groups = _sqlite.GetQueriedItems<GroupsModel>("SELECT * FROM [Groups] WHERE ID = ?", groupID);
            if (groups != null)
                return groups.FirstOrDefault<GroupsModel>();
            return null;
        }

        /// <summary>
        /// Fetches the group's members from Firebase once and binds them to the page as list items.
        /// Because the method is async void, the caller cannot await it, and the binding happens
        /// only after the fetch ends.
        /// </summary>
        public async void LoadGroupMembers(Guid groupID, ContentPage _pageReference)
        {
            CommonViewModel commonViewModel = new CommonViewModel();
            ObservableCollection<ListModel> members = new ObservableCollection<ListModel>();

            try
            {
                // A failed fetch or item build lands in the empty catch. The page is still bound,
                // with whatever items were added before the failure, possibly none.
                var allMembers = await _client
                    .Child("Groups\\" + groupID.ToString() + "\\GroupMembers")
                    .OnceAsync<GroupMembersModel>();
                foreach (var member in allMembers)
                {
                    // Title comes from the contacts controller's display-name lookup, given the
                    // stored DisplayName. Image comes from the platform IMultimediaUtil service,
                    // and the summary line shows the raw phone number.
                    members.Add(new ListModel()
                    {
                        Title = new ContactsController().getDisplayName(member.Object.PhoneNumber, Constants.ISNOTGROUP, member.Object.DisplayName),
                        Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(member.Object.PhoneNumber),
                        Summary = member.Object.PhoneNumber,
                    });
                }
            }
            catch { }

            commonViewModel.List = members;
            _pageReference.BindingContext = commonViewModel;
        }

        /// <summary>
        /// Adds members to an existing group. Only the owner is allowed, so for anyone else the
        /// method does nothing, and a group missing locally throws into the empty catch.
        /// </summary>
        public async void AddGroupMember(Guid groupID, List<GroupMembersModel> members, IRefreshable _refreshable)
        {
            try
            {
                GroupsModel group = GetGroup(groupID);
                if (group.Owner == _userPhoneNumber)
                {
                    foreach (GroupMembersModel member in members)
                    {
                        // These are the same three writes per member as in SaveGroup, but with no
                        // rollback. If a write throws partway through, the members before it stay
                        // added, the rest are skipped and no refresh happens.
                        _sqlite.SaveItem(member);
                        await _client.Child("Groups\\" + group.ID + "\\GroupMembers\\" + member.PhoneNumber).PutAsync(member);
                        await _client.Child(member.PhoneNumber + "\\Groups\\" + group.ID).PutAsync(group);

                        // Unlike SaveGroup, every listed member is notified, including the current
                        // user if they are in the list.
                        NotificationController notificationController = new NotificationController();
                        notificationController.SendNotification(new NotificationModel()
                        {
                            AudioFile = null,
                            ImageFile = null,
                            VideoFile = null,

                            From = _userPhoneNumber,
                            FromName = _userName,
                            GroupID = group.ID.ToString(),
                            GroupName = group.GroupName,
                            IsAudio = "False",
                            IsGroup = "1",
                            IsImage = "False",
                            IsLocation = "False",
                            IsVideo = "False",
                            LocationData = null,
                            Message = null,
                            MessageID = null,
                            RawMessage = _userName + " sizi " + group.GroupName + " grubuna ekledi.",
                            Tab = null,
                            TaskTitle = null,
                            To = member.PhoneNumber,
                            ToName = member.DisplayName,
                            Topic = member.PhoneNumber,
                        });
                    }
                    // The refresh runs once, after every member has been written; a null
                    // refreshable is skipped.
                    if (_refreshable != null)
                        _refreshable.refresh();
                }
            }
            catch { }
        }

        /// <summary>
        /// Owner-only removal of one member. It removes both remote links, drops the local member
        /// row and leaves a system note in the removed user's conversation for this group.
        /// </summary>
        public async void RemoveMember(Guid groupID, string phoneNumber, IRefreshable _refreshable)
        {
            try
            {
                GroupsModel group = GetGroup(groupID);
                if (group.Owner == _userPhoneNumber)
                {
                    // The member's copy of the group and the group's member entry are deleted
                    // before the local row. A failure here therefore leaves the local row in
                    // place.
                    await _client.Child(phoneNumber + "\\Groups\\" + groupID.ToString()).DeleteAsync();
                    await _client.Child("Groups\\" + groupID.ToString() + "\\GroupMembers\\" + phoneNumber).DeleteAsync();

                    // The lookup matches on both group and phone, and only the first matching row
                    // is deleted; no match leaves the table unchanged.
                    var members = _sqlite.GetQueriedItems<GroupMembersModel>("SELECT * FROM GroupMembers WHERE GroupID = ? AND PhoneNumber = ?", groupID, phoneNumber);
                    if (members.Count > 0)
                        _sqlite.DeleteItem(members.FirstOrDefault<GroupMembersModel>());

                    // System notes use From "0", carry the group name as FromName and are already
                    // marked read. IsGroup is set to Constants.ISGROUP, and Key is the group ID.
                    MessagesModel data = new MessagesModel()
                    {
                        AudioFile = null,
                        Date = DateTime.Now,
                        From = "0",
                        FromName = group.GroupName,
                        GroupID = groupID,
                        ID = Guid.NewGuid(),
                        ImageFile = null,
                        IsAudio = false,
                        IsGroup = Constants.ISGROUP,
                        IsImage = false,
                        IsLocation = false,
                        IsMe = false,
                        IsVideo = false,
                        Key = groupID.ToString(),
                        LocationData = null,
                        Message = group.GroupName + " grubundan çıkarıldınız! Bu gruba yapacağınız gönderiler grup üyelerine ulaşmayacaktır.",
                        Readed = true,
                        To = phoneNumber,
                        VideoFile = null
                    };

                    // For example, phone "5551", group G and note ID M give the path
                    // "5551\Messages\G\Conversions\M".
                    await _client.Child(phoneNumber + "\\Messages\\" + groupID.ToString() + "\\Conversions\\" + data.ID).PutAsync(data);

                    if (_refreshable != null)
                        _refreshable.refresh();
                }
            }
            catch { }
        }

        /// <summary>
        /// Owner-only deletion. Each remote member loses their copy of the group and gets a system
        /// note, then the group node and the local group row are deleted.
        /// </summary>
        public async void RemoveGroup(Guid groupID, IRefreshable _refreshable)
        {
            try
            {
                GroupsModel group = GetGroup(groupID);
                if (group.Owner == _userPhoneNumber)
                {
                    // Members are read from Firebase rather than from local rows, so the loop
                    // covers the membership as stored remotely.
                    var members = await _client
                    .Child("Groups\\" + groupID.ToString() + "\\GroupMembers")
                    .OnceAsync<GroupMembersModel>();

                    foreach (var member in members)
                    {
                        await _client.Child(member.Object.PhoneNumber + "\\Groups\\" + groupID.ToString()).DeleteAsync();
                        MessagesModel data = new MessagesModel()
                        {
                            AudioFile = null,
                            Date = DateTime.Now,
                            From = "0",
                            FromName = group.GroupName,
                            GroupID = groupID,
                            ID = Guid.NewGuid(),
                            ImageFile = null,
                            IsAudio = false,
                            IsGroup = Constants.ISGROUP,
                            IsImage = false,
                            IsLocation = false,
                            IsMe = false,
                            IsVideo = false,
                            Key = groupID.ToString(),
                            LocationData = null,
                            Message = group.GroupName + " grubu silinmiş! Bu gruba yapacağınız gönderiler geçersizdir!",
                            Readed = true,
                            To = member.Object.PhoneNumber,
                            VideoFile = null
                        };

                        await _client.Child(member.Object.PhoneNumber + "\\Messages\\" + groupID.ToString() + "\\Conversions\\" + data.ID).PutAsync(data);
                    }

                    // The group node and the local row are deleted only after the member loop. A
                    // throw inside the loop therefore leaves the group in place, and a repeat call
                    // can find it again through GetGroup.
                    await _client.Child("Groups\\" + groupID.ToString()).DeleteAsync();
                    _sqlite.DeleteItem(group);

                    if (_refreshable != null)
                        _refreshable.refresh();
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the list of local contacts who are not yet members, to be offered for adding, and
        /// binds it to the page. A failure leaves the page's binding unchanged.
        /// </summary>
        public async void GetNotGroupMembers(Guid groupID, ContentPage _pageReference)
        {
            try
            {
                List<ContactsModel> contacts = _sqlite.GetItems<ContactsModel>();
                var members = await _client
                   .Child("Groups\\" + groupID.ToString() + "\\GroupMembers")
                   .OnceAsync<GroupMembersModel>();

                foreach (var member in members)
                {
                    // Where never returns null, so the removal always runs. For a member who is
                    // not among the contacts, FirstOrDefault gives null and Remove finds nothing.
                    // Only one contact is removed per member, so two contacts sharing phone "5551"
                    // leave one of them listed.
                    IEnumerable<ContactsModel> pick = contacts.Where(x => x.PhoneNumber == member.Object.PhoneNumber);
                    if (pick != null)
                        contacts.Remove(pick.FirstOrDefault<ContactsModel>());
                }

                // Each remaining contact becomes a non-group list item already marked read, with
                // the contact's status as its summary.
                ObservableCollection<ListModel> allMembers = new ObservableCollection<ListModel>(contacts.Select(x => new ListModel()
                {
                    Title = x.DisplayName,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.PhoneNumber),
                    IsGroup = Constants.ISNOTGROUP,
                    PhoneNumber = x.PhoneNumber,
                    Summary = x.Status,
                    Readed = true
                }));

                CommonViewModel commonViewModel = new CommonViewModel();
                commonViewModel.List = allMembers;
                _pageReference.BindingContext = commonViewModel;
            }
            catch { }
        }

        /// <summary>
        /// Returns true as soon as a remote member's phone equals the current user's. It returns
        /// false when there is no match and also when the fetch throws, so a failed fetch reads the
        /// same as not being a member.
        /// </summary>
        public async Task<bool> ImInGroup(Guid groupID)
        {
            try
            {
                var members = await _client
                   .Child("Groups\\" + groupID.ToString() + "\\GroupMembers")
                   .OnceAsync<GroupMembersModel>();

                foreach (var member in members)
                    if (member.Object.PhoneNumber == _userPhoneNumber)
                        return true;
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Lets the current user leave a group. The gate is remote membership, not ownership, so a
        /// non-owner can leave.
        /// </summary>
        public async void RemoveMeFromGroup(Guid groupID)
        {
            try
            {
                var members = await _client
                .Child("Groups\\" + groupID.ToString() + "\\GroupMembers")
                .OnceAsync<GroupMembersModel>();
                // Counts remote member entries whose phone matches the current user; zero means
                // the user is not a member and nothing happens.
                if (members.Where(IsCurrentUser).Count() > 0)
                {
                    GroupsModel group = GetGroup(groupID);

                    await _client.Child(_userPhoneNumber + "\\Groups\\" + groupID.ToString()).DeleteAsync();
                    await _client.Child("Groups\\" + groupID.ToString() + "\\GroupMembers\\" + _userPhoneNumber).DeleteAsync();
                    // The local group row is deleted and a read note for the leaving user is saved
                    // locally, not in Firebase.
                    _sqlite.DeleteItem(group);
                    _sqlite.SaveItem(new MessagesModel()
                    {
                        AudioFile = null,
                        Date = DateTime.Now,
                        From = "0",
                        FromName = "Happy Messenger",
                        GroupID = groupID,
                        ID = Guid.NewGuid(),
                        ImageFile = null,
                        IsAudio = false,
                        IsGroup = Constants.ISGROUP,
                        IsImage = false,
                        IsLocation = false,
                        IsMe = false,
                        IsVideo = false,
                        Key = groupID.ToString(),
                        LocationData = null,
                        Message = "Gruptan ayrıldınız.",
                        Readed = true,
                        To = _userPhoneNumber,
                        VideoFile = null
                    }, true);

                    // Each other member gets an unread note in their conversation for this group,
                    // then a push notification; the leaving user is skipped.
                    foreach (var member in members)
                    {
                        if (member.Object.PhoneNumber == _userPhoneNumber) continue;

                        MessagesModel messageData = new MessagesModel();
                        messageData.IsMe = false;
                        messageData.Readed = false;
                        messageData.Key = groupID.ToString();
                        messageData.AudioFile = null;
                        messageData.Date = DateTime.Now;
                        messageData.From = "0";
                        messageData.FromName = "Happy Messenger";
                        messageData.GroupID = groupID;
                        messageData.ID = Guid.NewGuid();
                        messageData.ImageFile = null;
                        messageData.IsAudio = false;
                        messageData.IsGroup = Constants.ISGROUP;
                        messageData.IsImage = false;
                        messageData.IsLocation = false;
                        messageData.IsVideo = false;
                        messageData.LocationData = null;
                        messageData.Message = _userName + " gruptan ayrıldı";
                        messageData.To = member.Object.PhoneNumber;
                        messageData.VideoFile = null;
                        await _client.Child(messageData.To + "\\Messages\\" + messageData.GroupID.ToString() + "\\Conversions\\" + messageData.ID).PutAsync(messageData);
                        // The notification is built inside an awaited Task.Run, so sends still go
                        // one after another in loop order. messageData is declared inside the
                        // loop, so each closure sees its own message.
                        await Task.Run(() =>
                        {
                            NotificationController notificationController = new NotificationController();
                            // RawMessage picks a label by the image, audio and location flags. All
                            // of them are false here, so it becomes "@" plus the user's name, ": "
                            // and the message text.
                            notificationController.SendNotification(new NotificationModel()
                            {
                                AudioFile = messageData.AudioFile,
                                From = _userPhoneNumber,
                                FromName = _userName,
                                GroupID = messageData.GroupID.ToString(),
                                GroupName = group.GroupName,
                                ImageFile = messageData.ImageFile,
                                IsAudio = messageData.IsAudio.ToString(),
                                IsGroup = messageData.IsGroup.ToString(),
                                IsImage = messageData.IsImage.ToString(),
                                IsLocation = messageData.IsLocation.ToString(),
                                IsVideo = messageData.IsVideo.ToString(),
                                LocationData = messageData.LocationData,
                                Message = messageData.Message,
                                MessageID = messageData.ID.ToString(),
                                RawMessage = "@" + _userName + ": " + (messageData.IsImage ? "📷 Resim" : (messageData.IsAudio ? "🎤 Ses" : (messageData.IsLocation ? "📍 Konum" : messageData.Message))),
                                Tab = null,
                                TaskTitle = null,
                                To = member.Object.PhoneNumber,
                                ToName = null,
                                Topic = member.Object.PhoneNumber,
                                VideoFile = messageData.VideoFile,
                                MessageModel = messageData
                            });
                        });
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Predicate for the membership check, matching a remote member entry against the current
        /// user's phone number.
        /// </summary>
        private bool IsCurrentUser(FirebaseObject<GroupMembersModel> x)
        {
            return x.Object.PhoneNumber == _userPhoneNumber;
        }
    }
}
