/*
 * Provides the two data paths the controllers use. One is a single local SQLite database, opened
 * lazily through the platform file-path helper, which creates every table on first use. The other
 * is a JSON-over-HTTP POST helper for the web API. Every database call locks the shared
 * connection, and one HttpClient is shared by all helper instances.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Xamarin.Forms;

namespace HappyMessengerLibrary.Base
{
    public class SqliteDatabase
    {
        /// <summary>
        /// Lazy defers opening until first access, by which point the DependencyService
        /// implementations must be registered.
        /// </summary>
        static readonly Lazy<SqliteDatabase> instance = new Lazy<SqliteDatabase>(() => new SqliteDatabase(DependencyService.Get<ISqliteFileHelper>().GetSqliteFile("HappyMessenger.db3")));
        public static SqliteDatabase Instance => instance.Value;

        readonly SQLiteConnection _database;

        public SqliteDatabase(string path)
        {
            // FullMutex also serialises use at the SQLite level.
            _database = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            // CreateTable creates missing tables and adds new columns to existing ones, so running
            // it at every start keeps the schema current.
            _database.CreateTable<ContactsModel>();
            _database.CreateTable<GroupsModel>();
            _database.CreateTable<GroupMembersModel>();
            _database.CreateTable<MessagesModel>();
            _database.CreateTable<TaskDBModel>();
        }

        public List<T> GetItems<T>() where T : new()
        {
            lock (_database) return _database.Table<T>().ToList();
        }

        public List<T> GetQueriedItems<T>(string sql, params object[] args) where T : new()
        {
            lock (_database) return _database.Query<T>(sql, args);
        }

        public int SaveItem<T>(T item, bool replace = false)
        {
            lock (_database)
            {
                if (replace)
                    return _database.InsertOrReplace(item);
                // Without replace, an update is tried first, and a row is inserted only when no
                // row matched the primary key. That path returns 1 after an update, or Insert's
                // count. With replace, InsertOrReplace writes the row either way.
                return _database.Update(item) > 0 ? 1 : _database.Insert(item);
            }
        }

        public int DeleteItem<T>(T item)
        {
            lock (_database) return _database.Delete(item);
        }
    }

    public class WebAPIHelper
    {
        static readonly HttpClient _httpClient = new HttpClient();

        public List<T> GetList<T>(string url, JObject parameters)
        {
            return Post<List<T>>(url, parameters);
        }

        public T Post<T>(string url, JObject parameters)
        {
            // Blocks the calling thread until the request finishes; ConfigureAwait(false) inside
            // PostAsync keeps its continuations off the caller's context.
            return JsonConvert.DeserializeObject<T>(PostAsync(url, parameters).GetAwaiter().GetResult());
        }

        public async Task<string> PostAsync(string url, JObject parameters)
        {
            var content = new StringContent(parameters.ToString(Formatting.None), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(url, content).ConfigureAwait(false);
            // A non-success status throws HttpRequestException, which the controllers' catch
            // blocks turn into fallback results.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
