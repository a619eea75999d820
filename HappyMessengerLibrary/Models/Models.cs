/*
 * Defines the data shapes shared across the app. SQLite tables hold messages, contacts, groups,
 * group members and serialised tasks. List-row models notify bound controls when selection or
 * status changes. Task, notification and profile payloads are exchanged with Firebase and the web
 * API, and small request and response models complete the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SQLite;

namespace HappyMessengerLibrary.Models
{
    /// <summary>
    /// sqlite-net maps each public property to a column, Status included; the PropertyChanged event
    /// is not mapped.
    /// </summary>
    [Table("Messages")]
    public class MessagesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field so that setting Status raises PropertyChanged and a bound status icon
        /// updates.
        /// </summary>
        int status;

        [PrimaryKey]
        public Guid ID { get; set; }
        public string AudioFile { get; set; }
        public DateTime Date { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
        public Guid GroupID { get; set; }
        public string ImageFile { get; set; }
        public bool IsAudio { get; set; }
        /// <summary>
        /// An int rather than a bool: Constants.ISNOTGROUP (0) or ISGROUP (1), which the XAML
        /// converters test.
        /// </summary>
        public int IsGroup { get; set; }
        public bool IsImage { get; set; }
        public bool IsLocation { get; set; }
        public bool IsMe { get; set; }
        public bool IsVideo { get; set; }
        public string Key { get; set; }
        public string LocationData { get; set; }
        public string Message { get; set; }
        public bool Readed { get; set; }
        public string To { get; set; }
        public string VideoFile { get; set; }
        /// <summary>
        /// 0 is sent, 1 delivered and 2 read, as StatusEmojiConverter maps them; the event fires
        /// even when the value is unchanged.
        /// </summary>
        public int Status
        {
            get { return status; }
            set { status = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Row model bound by list cells such as TaskDetailView's; it is not a table. Date holds
    /// preformatted text, while OrderDate keeps the sortable value.
    /// </summary>
    public class ListModel : INotifyPropertyChanged
    {
        bool selected;

        public Guid ID { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string PhoneNumber { get; set; }
        public string Summary { get; set; }
        public int IsGroup { get; set; }
        public bool Readed { get; set; }
        public int ReadedCount { get; set; }
        public string Date { get; set; }
        public DateTime OrderDate { get; set; }
        public bool IsLate { get; set; }
        public string TextColor { get; set; }
        /// <summary>
        /// Late rows get an orange-red hex colour, others grey; computed on each read from IsLate.
        /// </summary>
        public string LateColor => IsLate ? "#f3562d" : "#666666";
        /// <summary>
        /// Raises PropertyChanged so a selection highlight can update in place.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Keyed by phone number in the digits-only form ContactUtil produces, so a number listed under
    /// two contacts maps to one row.
    /// </summary>
    [Table("Contacts")]
    public class ContactsModel
    {
        [PrimaryKey]
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
        public string Status { get; set; }
    }

    [Table("Groups")]
    public class GroupsModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }
        public string GroupName { get; set; }
        public string Owner { get; set; }
    }

    [Table("GroupMembers")]
    public class GroupMembersModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Links a member row to GroupsModel.ID; the row has its own ID, so one phone number can
        /// belong to several groups.
        /// </summary>
        public Guid GroupID { get; set; }
    }

    /// <summary>
    /// Tasks are stored as one JSON string per ID because TasksModel has list properties that
    /// sqlite-net cannot store as columns.
    /// </summary>
    [Table("TaskDB")]
    public class TaskDBModel
    {
        [PrimaryKey]
        public Guid ID { get; set; }
        public string JSON { get; set; }
    }

    public class TasksModel
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
        public string Assigned { get; set; }
        public string Assigner { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsCompleted { get; set; }
        /// <summary>
        /// Recursive: each sub-task is a full TasksModel with its own lists.
        /// </summary>
        public List<TasksModel> SubTasks { get; set; }
        public List<TaskFollowersModel> Followers { get; set; }
        public List<TaskCommentsModel> Comments { get; set; }
        public List<TaskAttachmentsModel> Attachments { get; set; }
    }

    /// <summary>
    /// The same scalar fields as TasksModel without the nested lists.
    /// </summary>
    public class TaskInfoModel
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
        public string Assigned { get; set; }
        public string Assigner { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsCompleted { get; set; }
    }

    public class TaskFollowersModel
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
    }

    public class TaskCommentsModel
    {
        public string AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public string Comment { get; set; }
    }

    public class TaskAttachmentsModel
    {
        public string AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public string FileName { get; set; }
    }

    public class LocationModel
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    /// <summary>
    /// Flags and IDs are strings here, unlike MessagesModel's bool, int and Guid, matching the
    /// string values of a push data payload. NotificationController serialises MessageModel into
    /// that payload separately.
    /// </summary>
    public class NotificationModel
    {
        public string AudioFile { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public string ImageFile { get; set; }
        public string IsAudio { get; set; }
        public string IsGroup { get; set; }
        public string IsImage { get; set; }
        public string IsLocation { get; set; }
        public string IsVideo { get; set; }
        public string LocationData { get; set; }
        public string Message { get; set; }
        public string MessageID { get; set; }
        /// <summary>
        /// NotificationController uses this as the visible notification body; every field also
        /// travels in the data part.
        /// </summary>
        public string RawMessage { get; set; }
        public string Tab { get; set; }
        public string TaskTitle { get; set; }
        public string To { get; set; }
        public string ToName { get; set; }
        /// <summary>
        /// Appended to /topics/ to form the push target.
        /// </summary>
        public string Topic { get; set; }
        public string VideoFile { get; set; }
        public MessagesModel MessageModel { get; set; }
    }

    public class DisabledModel
    {
        public string PhoneNumber { get; set; }
        public bool IsDisabled { get; set; }
    }

    public class ProfileModel
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// ReturnCode 1 is what the controllers return on connection failure; DisplayMessage is shown
    /// to the user.
    /// </summary>
    public class ResponseModel
    {
        public int ReturnCode { get; set; }
        public string DisplayMessage { get; set; }
    }

    /// <summary>
    /// For camera and gallery picks FileBytes holds the content and FileType is "image" or "video".
    /// Speech results set only FileName, which holds the recognised text.
    /// </summary>
    public class MultimediaModel
    {
        public byte[] FileBytes { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
    }

    public class LanguageModel
    {
        public string Code { get; set; }
        public string Text { get; set; }
    }

    public class TranslateModel
    {
        public string Text { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// PhoneLookupExtensions deduplicates these by PhoneNumber.
    /// </summary>
    public class PhoneLookupModel
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
        public string Image { get; set; }
    }
}

namespace HappyMessengerLibrary.Models.BindingModels
{
    /// <summary>
    /// Name and value pairs that Parameter2Json turns into a JSON object.
    /// </summary>
    public class RequestParameters
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
