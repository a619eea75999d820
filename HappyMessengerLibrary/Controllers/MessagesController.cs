/*
 * Keeps a per-user message store in a local SQLite table in step with a realtime database tree,
 * and binds the results to Xamarin.Forms pages. Each conversation lives at
 * {owner}\Messages\{key}\Conversions\{messageId}, where key is the other party's phone number or a
 * group ID. Loading methods fill a view model from SQLite on a background task and assign it on
 * the main thread. They then start one-time fetches and live subscriptions that add new rows to
 * SQLite and the view model, and push Status changes back. Sending writes the sender's copy first,
 * then each recipient's copy, then a notification. Live subscriptions are held in static fields,
 * so there is one listener per conversation key plus one for the chat list, whichever controller
 * instance created them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Xamarin.Database.Query;
using Firebase.Xamarin.Database.Streaming;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Utils;
using HappyMessengerLibrary.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace HappyMessengerLibrary.Controllers
{
    public class MessagesController : BaseController
    {
        /// <summary>
        /// Compared with an incoming message's Key in the live conversation listener; a match marks
        /// that message as read before it is stored.
        /// </summary>
        public static string currentKey;
        /// <summary>
        /// Holds one live listener per conversation key; syncMessages disposes the old listener for
        /// a key before storing the new one, so reopening a conversation does not stack listeners.
        /// </summary>
        private static ConcurrentDictionary<string, IDisposable> conversationSubscriptions = new ConcurrentDictionary<string, IDisposable>();
        /// <summary>
        /// Single listener over the user's whole Messages node, used for the chat list; replaced
        /// each time syncChatMessages runs.
        /// </summary>
        private static IDisposable chatSubscription;

        /// <summary>
        /// Reads the conversation from SQLite off the UI thread, binds it, then starts syncMessages
        /// on the same view model instance so later additions land in the bound list. Example: for
        /// a contact 555 the query returns one-to-one rows sent from or to 555, plus group rows
        /// whose GroupID equals messageData.ID, sorted by Date ascending.
        /// </summary>
        public async void LoadMessages(ContentPage _pageReference, ListModel messageData, IRefreshable _refreshableReference)
        {
            await Task.Run(() =>
            {
                MessagesViewModel viewModel = new MessagesViewModel();

                viewModel.List = new ObservableCollection<MessagesModel>
                    (
                    _sqlite.GetQueriedItems<MessagesModel>($"SELECT * FROM [Messages] WHERE (([From] = ? OR [To] = ?) AND IsGroup = 0) OR (IsGroup = 1 AND GroupID = ?)", new object[] { messageData.PhoneNumber, messageData.PhoneNumber, messageData.ID }).OrderBy(x => x.Date)
                    );

                // Bindings and refresh must run on the UI thread, so they are queued there rather
                // than run inside the background task.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _pageReference.BindingContext = viewModel;
                    _refreshableReference.refresh();
                });

                Task.Run(() => { syncMessages(viewModel, messageData, _refreshableReference); });
            });
        }

        /// <summary>
        /// Runs in two phases: a one-time OnceAsync fetch that catches up on messages missing from
        /// the list, then a live subscription that handles later inserts and updates. Any exception
        /// during setup ends the sync without effect on the UI.
        /// </summary>
        private async void syncMessages(MessagesViewModel _viewModelReference, ListModel messageData, IRefreshable _refreshableReference)
        {
            try
            {
                // One-to-one conversations are keyed by phone number and groups by ID, matching
                // the key SendMessage writes under.
                var key = messageData.IsGroup == Constants.ISNOTGROUP ? messageData.PhoneNumber : messageData.ID.ToString();
                foreach (var m in await _client.Child(_userPhoneNumber + @"\Messages\" + key + @"\Conversions").OnceAsync<MessagesModel>())
                {
                    bool isNew;
                    // Remote children are named by message ID, so the Firebase key is compared
                    // with each list item's ID as strings to decide whether the message is already
                    // shown.
                    lock (_viewModelReference.List) isNew = _viewModelReference.List.Where(x => x.ID.ToString() == m.Key.ToString()).Count() == 0;
                    if (isNew)
                    {
                        // Replaces the stored sender name with the contact display name before the
                        // row is saved and shown.
                        m.Object.FromName = new ContactsController().getDisplayName(m.Object.From, Constants.ISNOTGROUP, m.Object.FromName);
                        _sqlite.SaveItem(m.Object, true);
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            // Presence is checked again on the UI thread because the live listener
                            // may have added the same message between the background check and
                            // this add.
                            lock (_viewModelReference.List) if (!_viewModelReference.List.Any(x => x.ID == m.Object.ID)) _viewModelReference.List.Add(m.Object);
                            _refreshableReference.refresh();
                        });
                    }
                    else
                    {
                        // Known messages are saved again so that Status changes made remotely (for
                        // example 2 set by readMessages on the other side) reach SQLite and the
                        // visible item.
                        m.Object.Readed = true;
                        _sqlite.SaveItem(m.Object, true);
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            _viewModelReference.List.Where(x => x.ID.ToString() == m.Key.ToString()).FirstOrDefault().Status = m.Object.Status;
                        });
                    }
                }

                // A previous listener for this key is disposed first; otherwise two listeners
                // would each add and save the same incoming messages.
                if (conversationSubscriptions.TryRemove(key, out var subscription)) subscription.Dispose();
                conversationSubscriptions[key] = _client.Child(_userPhoneNumber + @"\Messages\" + key + @"\Conversions")
               .AsObservable<MessagesModel>()
                .Subscribe(
                    onNext: v =>
                    {
                        // Only inserts and updates are processed; other event types queue an empty
                        // UI action and change nothing.
                        if(v.EventType == FirebaseEventType.InsertOrUpdate)
                        {
                           
                            // Same new-or-known split as the one-time fetch above, but applied to
                            // each live event.
                            bool isNew;
                            lock (_viewModelReference.List) isNew = _viewModelReference.List.Where(x => x.ID.ToString() == v.Key.ToString()).Count() == 0;
                            if(isNew)
                            {
                                // New messages are handled on a separate task because name lookup,
                                // readMessages and the SQLite save block.
                                Task.Run(() => {

                                    // When the conversation marked by currentKey receives a
                                    // message, it is stored already read so it does not count in
                                    // getUnreadedCount.
                                    if(MessagesController.currentKey == v.Object.Key)
                                    {
                                        v.Object.Readed = true;
                                    }

                                    v.Object.FromName =  new ContactsController().getDisplayName(v.Object.From, Constants.ISNOTGROUP, v.Object.FromName);

                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                    {
                                        lock (_viewModelReference.List) if (!_viewModelReference.List.Any(x => x.ID == v.Object.ID)) _viewModelReference.List.Add(v.Object);
                                    });

                                    // If the conversation window is open, readMessages also marks
                                    // local rows read and sets Status 2 on the sender's copies so
                                    // the sender sees the read state.
                                    if(Constants.CURRENTWINDOW == v.Object.Key)
                                    {
                                        v.Object.Readed = true;
                                        readMessages(v.Object.Key, _refreshableReference);
                                    }

                                    // Saved after the Readed flags are decided so the stored row
                                    // matches what the user has seen.
                                    _sqlite.SaveItem(v.Object, true);

                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                    {
                                        _refreshableReference.refresh();
                                    });

                                });
                            }else
                            {
                                v.Object.Readed = true;
                                _sqlite.SaveItem(v.Object, true);

                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                {
                                    _viewModelReference.List.Where(x => x.ID.ToString() == v.Key.ToString()).FirstOrDefault().Status = v.Object.Status;
                                });
                            }

                        }
                        else
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {});
                        }
                    });

            }catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Optimistically shows the message, then saves it locally with Status 0 and uploads the
        /// sender's copy with Status 1. It then delivers copies to the recipient or to every other
        /// group member and sends push notifications. Any exception resets the visible item's
        /// Status to 0.
        /// </summary>
        public async void SendMessage(MessagesModel messageData, MessagesViewModel _viewModelReference, IRefreshable _refreshableReference)
        {
            try
            {
                // Both the view model and the refreshable are optional; a null view model skips
                // the optimistic add.
                if (_viewModelReference != null)
                {
                    var observableMessageData = messageData;
                    observableMessageData.IsMe = true;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lock (_viewModelReference.List) _viewModelReference.List.Add(observableMessageData);
                    });
                }

                if(_refreshableReference != null)
                {
                    _refreshableReference.refresh();
                }

                messageData.IsMe = true;
                // The stored Key is the conversation key (recipient phone or group ID), which
                // LoadChatMessages and getUnreadedCount group and count by.
                messageData.Key = messageData.IsGroup == Constants.ISNOTGROUP ? messageData.To : messageData.GroupID.ToString();
                // Status 0 is what stays in SQLite if the upload below fails; Status 1 is set only
                // for the remote sender copy.
                messageData.Status = 0;

                _sqlite.SaveItem(messageData, true);

                messageData.Status = 1;

                await _client.Child(_userPhoneNumber + @"\Messages\" + (messageData.IsGroup == Constants.ISNOTGROUP ? messageData.To : messageData.GroupID.ToString()) + @"\Conversions\" + messageData.ID.ToString()).PutAsync(messageData);

                // A JSON round trip yields a separate object, so the recipient-side changes below
                // (IsMe, Readed, Key) do not alter the instance already in the view model list.
                messageData = JsonConvert.DeserializeObject<MessagesModel>(JsonConvert.SerializeObject(messageData));
                if(messageData.IsGroup == Constants.ISNOTGROUP)
                {

                    messageData.IsMe = false;
                    messageData.Readed = false;
                    // In the recipient's tree the message is keyed by the sender's phone number,
                    // so it groups under the sender there.
                    messageData.Key = _userPhoneNumber;

                    // When IsDisabledMe returns true for the recipient, sending stops here: the
                    // sender's copy is already written with Status 1, but no recipient copy or
                    // notification is created.
                    if(await new ContactsController().IsDisabledMe(messageData.To))
                    {
                        return;
                    }

                    // Writes under {recipient}\Messages\{From}\Conversions\{id}, the path the
                    // recipient's syncMessages reads for this sender.
                    await _client.Child(messageData.To + @"\Messages\" + messageData.From + @"\Conversions\" + messageData.ID.ToString()).PutAsync(messageData);

                    messageData.Status = 1;

                    // Marks the visible item as delivered; lookup errors on the UI thread are
                    // discarded so they cannot reach the outer catch.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            var _observableMessageData = _viewModelReference.List.Where(x => x.ID == messageData.ID).FirstOrDefault();

                            if (_observableMessageData != null)
                            {
                                _observableMessageData.Status = 1;
                            }

                        }
                        catch { }
                    });


                    NotificationController notificationController = new NotificationController();

                    // RawMessage uses the same media labels as getSummary, so the notification
                    // text matches the chat list summary; Topic targets the recipient's phone
                    // number.
                    notificationController.SendNotification(new NotificationModel
                    {
                        AudioFile = messageData.AudioFile,
                        From = _userPhoneNumber,
                        FromName = _userName,
                        GroupID = null,
                        GroupName = null,
                        ImageFile = messageData.ImageFile,
                        IsAudio = messageData.IsAudio.ToString(),
                        IsGroup = messageData.IsGroup.ToString(),
                        IsImage = messageData.IsImage.ToString(),
                        IsLocation = messageData.IsLocation.ToString(),
                        IsVideo = messageData.IsVideo.ToString(),
                        LocationData = messageData.LocationData,
                        Message = messageData.Message,
                        MessageID = messageData.ID.ToString(),
                        RawMessage = messageData.IsImage ? "📷 Resim" : messageData.IsAudio ? "🎤 Ses" : messageData.IsLocation ? "📍 Konum" : messageData.IsVideo ? "🎞 Video" : messageData.Message,
                        Tab = null,
                        TaskTitle = null,
                        To = messageData.To,
                        ToName = null,
                        Topic = messageData.To,
                        VideoFile = messageData.VideoFile,
                        MessageModel = messageData
                    });

                }
                else
                { 

                    // Group delivery reads the member list at send time. Copies go out only if the
                    // sender is a member, and the sender is skipped in the loop. Example: members
                    // A, B, C with A sending gives two writes and two notifications.
                    var members = await _client.Child(@"Groups\" + messageData.GroupID + @"\GroupMembers").OnceAsync<GroupMembersModel>();

                    if(members.Where(x => x.Object.PhoneNumber == _userPhoneNumber).Count() > 0)
                    {
                        foreach (var m in members)
                        {
                            if (m.Object.PhoneNumber != _userPhoneNumber)
                            {
                                // These fields are reset on every pass, but the same object is
                                // written for each member, with only the path and notification
                                // target changing.
                                messageData.IsMe = false;
                                messageData.Readed = false;
                                messageData.Key = messageData.GroupID.ToString();
                                await _client.Child(m.Object.PhoneNumber + @"\Messages\" + messageData.GroupID.ToString() + @"\Conversions\" + messageData.ID.ToString()).PutAsync(messageData);

                                NotificationController notificationController = new NotificationController();

                                notificationController.SendNotification(new NotificationModel
                                {
                                    AudioFile = messageData.AudioFile,
                                    From = _userPhoneNumber,
                                    FromName = _userName,
                                    GroupID = messageData.GroupID.ToString(),
                                    GroupName = new ContactsController().getDisplayName(messageData.GroupID.ToString(), Constants.ISGROUP, "Grup"),
                                    ImageFile = messageData.ImageFile,
                                    IsAudio = messageData.IsAudio.ToString(),
                                    IsGroup = messageData.IsGroup.ToString(),
                                    IsImage = messageData.IsImage.ToString(),
                                    IsLocation = messageData.IsLocation.ToString(),
                                    IsVideo = messageData.IsVideo.ToString(),
                                    LocationData = messageData.LocationData,
                                    Message = messageData.Message,
                                    MessageID = messageData.ID.ToString(),
                                    RawMessage = "@" + _userName + ": " + (messageData.IsImage ? "📷 Resim" : messageData.IsAudio ? "🎤 Ses" : messageData.IsLocation ? "📍 Konum" : messageData.IsVideo ? "🎞 Video" : messageData.Message),
                                    Tab = null,
                                    TaskTitle = null,
                                    To = m.Object.PhoneNumber,
                                    ToName = null,
                                    Topic = m.Object.PhoneNumber,
                                    VideoFile = messageData.VideoFile,
                                    MessageModel = messageData
                                });
                            }
                        }
                    }
                }
            }
            catch
            {
                // Runs only when an exception was thrown; the view model may be null here, hence
                // the null-conditional access.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var _observableMessageData = _viewModelReference?.List.Where(x => x.ID == messageData.ID).FirstOrDefault();

                    if (_observableMessageData != null)
                    {
                        _observableMessageData.Status = 0;
                    }
                });
            }
               
        }

        /// <summary>
        /// Builds the chat list from SQLite: one row per conversation key, using that key's latest
        /// message, for one-to-one and group messages alike, all sorted newest first. Example: keys
        /// A with three messages, B with one and group G give three rows ordered by their latest
        /// dates. Passing justSqlite true skips the live sync.
        /// </summary>
        public async void LoadChatMessages(ContentPage _pageReference, IRefreshable _refreshableReference, bool justSqlite)
        {
            await Task.Run(() => {
                ChatsViewModel viewModel = new ChatsViewModel();

                var list = _sqlite.GetQueriedItems<MessagesModel>($"SELECT * FROM [Messages] WHERE IsGroup = 0 ORDER BY [Date] DESC");
                var listGrup = _sqlite.GetQueriedItems<MessagesModel>($"SELECT * FROM [Messages] WHERE IsGroup = 1  ORDER BY [Date] DESC");

                List<MessagesModel> sortedList = new List<MessagesModel>();

                foreach (var group in list.GroupBy(x => x.Key))
                {
                    // Rows with a null Key are left out of the chat list.
                    if (group.Key != null)
                    { 
                        sortedList.Add(list.Where(x => x.Key == group.Key).OrderByDescending(x => x.Date).Take(1).FirstOrDefault());
                    }
                }

                foreach (var group in listGrup.GroupBy(x => x.Key))
                {
                    if (group.Key != null)
                    {
                        sortedList.Add(listGrup.Where(x => x.Key == group.Key).OrderByDescending(x => x.Date).Take(1).FirstOrDefault());
                    }
                }

                sortedList = sortedList.OrderByDescending(x => x.Date).ToList();

                // getUnreadedCount runs a query for each of Readed and ReadedCount; Readed is true
                // when the conversation has unread messages.
                var observableList = new ObservableCollection<ListModel>(sortedList.Select(x => new ListModel
                {
                    Date = Util.FormatListDate(x.Date),
                    ID = x.GroupID,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.Key),
                    IsGroup = x.IsGroup,
                    OrderDate = x.Date,
                    PhoneNumber = x.IsGroup == Constants.ISNOTGROUP ? x.Key : null,
                    Readed = getUnreadedCount(x.Key) > 0,
                    ReadedCount = getUnreadedCount(x.Key),
                    Selected = false,
                    Summary = getSummary(x.IsImage, x.IsAudio, x.IsLocation, x.IsVideo, x.Message),
                    Title = new ContactsController().getDisplayName(x.Key, x.IsGroup, x.Key)
                }));

                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel.List = observableList;
                    _pageReference.BindingContext = viewModel;
                });

                // The live chat sync starts after the list is built; it refreshes the page only
                // when new messages arrive.
                Task.Run(() => {
                    if (!justSqlite)
                    {
                        syncChatMessages(_refreshableReference);
                    }
                });
            });
        }

        /// <summary>
        /// Media flags take precedence in the order image, audio, location, video; a message with
        /// no flag set shows its text.
        /// </summary>
        private string getSummary(bool isImage, bool isAudio, bool isLocation, bool isVideo, string message)
        {
            if (isImage)
            {
                return "📷 Resim";
            }
            else if (isAudio)
            {
                return "🎤 Ses";
            }
            else if (isLocation)
            {
                return "📍 Konum";
            }
            else if (isVideo)
            {
                return "🎞 Video";
            }else
            {
                return message;
            }
        }

        /// <summary>
        /// Subscribes to the whole Messages node of the current user. Each event's object is walked
        /// through both dictionary levels to reach individual messages. Messages whose ID is not
        /// yet in SQLite are saved with a resolved sender name, and the page is refreshed only if
        /// at least one was new.
        /// </summary>
        private void syncChatMessages(IRefreshable _refreshableReference)
        {
            Task.Run(() =>
            {
                // The previous chat listener is disposed so repeated loads keep a single
                // subscription.
                chatSubscription?.Dispose();
                chatSubscription = _client.Child(_userPhoneNumber + @"\Messages")
                    .AsObservable<Dictionary<string, Dictionary<string, MessagesModel>>>()
                    .Subscribe(onNext: v =>
                    {
                        if (v.EventType == FirebaseEventType.InsertOrUpdate)
                        {

                            int newCount = 0;

                            foreach (var conversation in v.Object)
                            {
                                foreach (var message in conversation.Value)
                                {
                                    // Existence is checked by ID in SQLite, not in any view model,
                                    // so this path only fills the local store.
                                    if (_sqlite.GetQueriedItems<MessagesModel>("SELECT * FROM [Messages] WHERE ID = ?", new[] { message.Value.ID.ToString() }).Count == 0)
                                    {
                                        message.Value.FromName = new ContactsController().getDisplayName(message.Value.From, Constants.ISNOTGROUP, message.Value.FromName);

                                        _sqlite.SaveItem(message.Value, true);

                                        newCount++;
                                    }
                                }
                            }

                            if (newCount > 0)
                            {
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                {
                                    _refreshableReference.refresh();
                                });
                            }
                        }
                    });
            });
        }

        /// <summary>
        /// Finds text-only messages whose body contains the filter anywhere, via LIKE with % on
        /// both sides. Each match becomes its own row with no unread data. Media messages are
        /// excluded by the flag conditions.
        /// </summary>
        public ObservableCollection<ListModel> Search(string filter)
        {
            return
                new ObservableCollection<ListModel>(_sqlite.GetQueriedItems<MessagesModel>("SELECT * FROM [Messages] WHERE [Message] LIKE ? AND IsAudio = 0 AND IsImage = 0 AND IsVideo = 0 AND IsLocation = 0", new object[] { "%" + filter + "%" }).Select(x => new ListModel
                {
                    Date = Util.FormatListDate(x.Date),
                    ID = x.GroupID,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(x.Key),
                    IsGroup = x.IsGroup,
                    OrderDate = x.Date,
                    PhoneNumber = x.IsGroup == Constants.ISNOTGROUP ? x.Key : null,
                    Readed = false,
                    ReadedCount = 0,
                    Selected = false,
                    Summary = getSummary(x.IsImage, x.IsAudio, x.IsLocation, x.IsVideo, x.Message),
                    Title = new ContactsController().getDisplayName(x.Key, x.IsGroup, x.IsGroup == Constants.ISNOTGROUP ? x.FromName : "Grup")
                }));
        }

        /// <summary>
        /// Removes every local row for a conversation key and the remote conversation node. The
        /// remote delete is not awaited, so the refresh runs without waiting for it.
        /// </summary>
        public void RemoveKeyMessages(string key, IRefreshable _refreshableReference)
        {
            _sqlite.GetQueriedItems<MessagesModel>("DELETE FROM [Messages] WHERE Key = ?", new[] { key });
            _client.Child(_userPhoneNumber + @"\Messages\" + key).DeleteAsync();
            _refreshableReference.refresh();
        }

        /// <summary>
        /// Deletes one message by ID locally, remotely (not awaited) and from the bound list.
        /// </summary>
        public void RemoveMessage(Guid ID, string key, MessagesViewModel _viewModelReference)
        {
            _sqlite.GetQueriedItems<MessagesModel>("DELETE FROM [Messages] WHERE ID = ?", new object[] { ID });
            _client.Child(_userPhoneNumber + @"\Messages\" + key + @"\Conversions\" + ID.ToString()).DeleteAsync();
            lock (_viewModelReference.List) _viewModelReference.List.Remove(_viewModelReference.List.Where(x => x.ID == ID).FirstOrDefault());
        }

        /// <summary>
        /// Counts messages in a conversation that are unread and not sent by the current user.
        /// </summary>
        private int getUnreadedCount(string key)
        {
            return _sqlite.GetQueriedItems<MessagesModel>("SELECT * FROM [Messages] WHERE Readed = 0 AND [From] != ? AND [Key] = ?", new[] { _userPhoneNumber, key }).Count;
        }

        /// <summary>
        /// Marks the conversation read locally. It then walks the other party's copy of this
        /// conversation ({key}\Messages\{me}\Conversions) and sets Status 2 on each message not
        /// already at 2. That remote change is what the sender's syncMessages picks up as read.
        /// Remote errors are ignored, and the page is refreshed either way.
        /// </summary>
        public async void readMessages(string key, IRefreshable _refreshableReference)
        {
            _sqlite.GetQueriedItems<MessagesModel>("UPDATE [Messages] SET Readed = 1 WHERE Key = ?", new[] { key });

            try { 
                foreach (var m in await _client.Child(key + @"\Messages\" + _userPhoneNumber + @"\Conversions").OnceAsync<MessagesModel>())
                {
                    // Messages already at Status 2 are skipped to avoid rewriting them.
                    if (m.Object.Status == 2) continue;
                    else {
                        m.Object.Status = 2;

                        await _client.Child(key + @"\Messages\" + _userPhoneNumber + @"\Conversions\" + m.Object.ID.ToString()).PutAsync(m.Object);
                    }
                }
            }catch { }

            Device.BeginInvokeOnMainThread(() =>
            {
                _refreshableReference.refresh();
            });
        }

        /// <summary>
        /// Stores a message received as JSON directly in SQLite; input that fails to deserialize or
        /// save is ignored.
        /// </summary>
        public void saveJSONMessage(string json)
        {
            try
            {
                var messageData = JsonConvert.DeserializeObject<MessagesModel>(json);
                _sqlite.SaveItem(messageData, true);
            }catch(Exception e)
            {
                
            }
        }
	}
}
