/*
 * Builds the SQLite database path by joining the given file name to the app's personal folder.
 */
using System.IO;
using Xamarin.Forms;
using HappyMessenger.Droid.Dependency;
using HappyMessengerLibrary.Interfaces;

[assembly: Dependency(typeof(SqliteFileHelper))]
namespace HappyMessenger.Droid.Dependency
{
    public class SqliteFileHelper : ISqliteFileHelper
    {
        public string GetSqliteFile(string dbName)
        {
            var dbPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return Path.Combine(dbPath, dbName);
        }
    }
}
