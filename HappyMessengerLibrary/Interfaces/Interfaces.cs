/*
 * Declares the contracts that shared code resolves through the DependencyService for platform
 * work: contacts, media, reminders, push registration, database path, preferences, speech and app
 * version. It also declares two callback interfaces for refreshing views.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HappyMessengerLibrary.Models;

namespace HappyMessengerLibrary.Interfaces
{
    public interface IRefreshable
    {
        void refresh();
    }

    public interface IImageRefreshor
    {
        void ImageUploadedRefresh();
    }

    public interface IMultimediaUtil
    {
        string getProfileImage(string profileId);
        Task downloadProfileImage(string profileId);
        Task<MultimediaModel> uploadImage(string fileName, bool isProfile, bool isCamera);
        Task ResizeAndUploadImage(byte[] imageByte, string fileName, bool isProfile, bool isVideo, IImageRefreshor taskCompleted);
        void playAudio(string url, bool isFile);
        void recordAudio(string fileName);
        void uploadAudio(string fileName, IImageRefreshor refreshor);
    }

    public interface IContactUtil
    {
        List<ContactsModel> GetContacts();
    }

    public interface IReminderUtil
    {
        void AddEvent(TasksModel task);
    }

    public interface INotificationHelper
    {
        void RegisterFCM(string phoneNumber);
        void Subscribe(string phoneNumber);
    }

    public interface ISqliteFileHelper
    {
        /// <summary>
        /// Returns the full path for dbName, where SqliteDatabase opens its connection.
        /// </summary>
        string GetSqliteFile(string dbName);
    }

    public interface ISharedPreferencesUtil
    {
        /// <summary>
        /// App reads the result without a null check and treats an empty PhoneNumber as not logged
        /// in.
        /// </summary>
        ProfileModel ReadProfile();
        void WriteProfile(string phoneNumber, string displayName);
    }

    public interface ISpeechToTextUtil
    {
        /// <summary>
        /// MainActivity's speech branch completes with the recognised text in FileName, or with
        /// null on cancel.
        /// </summary>
        Task<MultimediaModel> Speech2Text(string language);
    }

    public interface IAppVersion
    {
        string GetVersion();
    }
}
