/*
 * Keeps task records in step between a Firebase database, a local SQLite cache of serialized tasks
 * and the UI lists built from them. Each task is stored in full under a "Tasks\ID" node, and as a
 * TaskInfoModel summary under each follower's "phone\Tasks\ID" node. Writes go to Firebase first
 * and then to the cache. Reads prefer the cache and fall back to Firebase. GetTasks shows cached
 * data at once and then syncs in the background, and listenTasks mirrors live changes to the
 * user's summary nodes into the cache and a bound list. All methods share the client, cache, phone
 * number and user name inherited from BaseController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Firebase.Xamarin.Database.Query;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using HappyMessengerLibrary.Utils;
using Xamarin.Forms;
using HappyMessengerLibrary.Interfaces;

namespace HappyMessengerLibrary.Controllers
{
  public class TaskController : BaseController
  {
    /// <summary>
    /// Writes the full model, then writes each follower's summary and queues notifications. The
    /// continuation runs only if the first put succeeds. A failed put cancels it, so the await
    /// throws and the method returns false without caching or adding a reminder.
    /// </summary>
    public async Task<bool> AddTask(TasksModel model, string tab)
    {
      try
      {
        await _client.Child("Tasks\\" + model.ID.ToString()).PutAsync(model).ContinueWith((t) =>
        { 
          foreach (TaskFollowersModel follower in model.Followers)
          {
			// Wait blocks until this follower's summary is stored, so the summaries are written
			// one after another before the continuation ends.
			_client.Child(follower.PhoneNumber + "\\Tasks\\" + model.ID.ToString()).PutAsync(new TaskInfoModel()
			{
              ID = model.ID,
              Assigned = model.Assigned,
              Assigner = model.Assigner,
              Description = model.Description,
              EndDate = model.EndDate,
              IsCompleted = model.IsCompleted,
              StartDate = model.StartDate,
              Title = model.Title
            }).Wait();

            // The current user still gets a summary node but no notification about their own
            // change.
            if(follower.PhoneNumber != _userPhoneNumber)
            {
              // The notification is started without being awaited, so a send failure never changes
              // the returned value, and AddTask can return before the notifications go out.
              Task.Run(() =>
              {
                var controller = new NotificationController();
                // RawMessage is chosen by tab. For "add", "changeassigned" and "addfollower", the
                // follower whose phone equals Assigned gets one text and other followers get
                // another. "addattachment", "addcomment" and "complete" each give one text for
                // everyone. Any other tab gives an empty string.
                controller.SendNotification(new NotificationModel()
                {
                  AudioFile = null,
                  From = _userPhoneNumber,
                  FromName = _userName,
                  GroupID = model.ID.ToString(),
                  GroupName = null,
                  ImageFile = null,
                  IsAudio = "False",
                  IsGroup = "2",
                  IsImage = "False",
                  IsLocation = "False",
                  IsVideo = "False",
                  LocationData = null,
                  Message = null,
                  MessageID = null,
                  RawMessage = tab == "add" ? (follower.PhoneNumber == model.Assigned ? (_userName + " sizi " + model.Title + " görevine görevli olarak atadı") : (_userName + " sizi " + model.Title + " görevine takipçi olarak atadı")) :
                               tab == "changeassigned" ? (follower.PhoneNumber == model.Assigned ? (_userName + " sizi " + model.Title + " görevine görevli olarak atadı") : (_userName + " sizi " + model.Title + " görevine takipçi olarak atadı")) :
                               tab == "addfollower" ? (follower.PhoneNumber == model.Assigned ? (_userName + " sizi " + model.Title + " görevine görevli olarak atadı") : (_userName + " sizi " + model.Title + " görevine takipçi olarak atadı")) :
                               tab == "addattachment" ? (_userName + " " + model.Title + " görevine ek ekledi.") :
                               tab == "addcomment" ? (_userName + " " + model.Title + " görevine yorum yaptı.") :
                               tab == "complete" ? (_userName + " " + model.Title + " görevinin durumunu değiştirdi.") : "",
                  Tab = tab,
                  TaskTitle = model.Title,
                  To = follower.PhoneNumber,
                  ToName = follower.DisplayName,
                  Topic = follower.PhoneNumber,
                  VideoFile = null
                });
              });
            }
          }
        }, TaskContinuationOptions.OnlyOnRanToCompletion);

        // The cache is updated only after the Firebase writes and follower summaries have
        // completed.
        _sqlite.SaveItem(new TaskDBModel()
        {
          ID = model.ID,
          JSON = JsonConvert.SerializeObject(model)
        }, true);

        // Registers the task with the platform's reminder service, resolved through
        // DependencyService.
        var reminderService = DependencyService.Get<IReminderUtil>();
        reminderService.AddEvent(model);

        return true;
      }
      catch (Exception e)
      {
        return false;
      }
    }

    /// <summary>
    /// Deletes only the summary node of the given phone number; the global "Tasks\ID" node is left
    /// in place. A failed delete cancels the continuation, so the await throws and the method
    /// returns false.
    /// </summary>
    public async Task<bool> RemoveTask(TasksModel model, string phoneNumber, IRefreshable refreshable)
    {
      try
      {
        await _client.Child(phoneNumber + "\\Tasks\\" + model.ID.ToString()).DeleteAsync().ContinueWith((t) =>
        {
          _sqlite.SaveItem(new TaskDBModel()
          {
            ID = model.ID,
            JSON = JsonConvert.SerializeObject(model)
          }, true);

          // A null refreshable is allowed and simply skips the UI refresh.
          if(refreshable != null)
            Device.BeginInvokeOnMainThread(() => refreshable.refresh());
        }, TaskContinuationOptions.OnlyOnRanToCompletion);

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Steps run in order: the cache row is removed first, then each follower's summary is removed
    /// one by one, then the global node. If a delete fails midway, the later nodes stay in
    /// Firebase, the cache row is already gone, and the method returns false.
    /// </summary>
    public async Task<bool> RemoveTaskForAll(TasksModel model)
    {
      try
      {
        // The DELETE goes through the query helper, and its returned rows are ignored.
        _sqlite.GetQueriedItems<TaskDBModel>("DELETE FROM TaskDB WHERE ID = ?", model.ID);

        foreach (TaskFollowersModel follower in model.Followers)
          await _client.Child(follower.PhoneNumber + "\\Tasks\\" + model.ID.ToString()).DeleteAsync();

        await _client.Child("Tasks\\" + model.ID.ToString()).DeleteAsync();

        return true;
      }
      catch(Exception e)
      {
        return false;
      }
    }

    /// <summary>
    /// Builds the list only from the cache, so it works offline. A null cache result leaves the
    /// list empty. The method is async void, so callers cannot await it and every exception is
    /// swallowed.
    /// </summary>
    public async void GetTasks(ContentPage _pageReference)
    {
      try
      {
        ObservableCollection<ListModel> items = new ObservableCollection<ListModel>();
        CommonViewModel viewModel = new CommonViewModel();
        var list = await _getFromSQLite();

        if (list != null)
        {
          foreach (TasksModel model in list)
          {
            items.Add(new ListModel()
            {
              ID = model.ID,
              Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(model.Assigner),
              IsGroup = 2,
              IsLate = await Util.IsLate(model.EndDate, model.IsCompleted),
              Readed = true,
              Summary = await Util.GetDueString(model.StartDate, model.EndDate, model.IsCompleted),
              OrderDate = model.EndDate,
              Title = model.Title,
              TextColor = (await Util.IsLate(model.EndDate, model.IsCompleted)) ? "#ffd3d3" : "Transparent"
            });
          }
        }

        Device.BeginInvokeOnMainThread(() =>
        {
          // Sorting happens here because items arrive in cache order. With EndDate as the key, the
          // latest due task comes first.
          viewModel.List = new ObservableCollection<ListModel>(items.OrderByDescending(x => x.OrderDate));
          _pageReference.BindingContext = viewModel;
        });

        // syncTasks is async void, so Task.Run finishes at its first await and GetTasks does not
        // wait for the sync. The page is not rebound afterwards.
        await Task.Run(() => syncTasks());
      }
      catch (Exception e) { }
    }

    /// <summary>
    /// For each summary under the user's node, fetches the full task from the global node and
    /// caches it under the summary's ID. Cache rows for tasks no longer listed are left alone, and
    /// one failed fetch stops the rest.
    /// </summary>
    private async void syncTasks()
    {
      try
      {
        var tasks = await _client.Child(_userPhoneNumber + "\\Tasks").OnceAsync<TaskInfoModel>();

        foreach (var task in tasks)
        {
          var model = await _client.Child("Tasks\\" + task.Key).OnceSingleAsync<TasksModel>();

          _sqlite.SaveItem(new TaskDBModel()
          {
            ID = task.Object.ID,
            JSON = JsonConvert.SerializeObject(model)
          }, true);
        }
      }
      catch (Exception e) { }
    }

    /// <summary>
    /// Refreshes one task from Firebase into the cache and the reminder service, then asks the
    /// caller to refresh on the main thread.
    /// </summary>
    public async void syncTask(Guid taskID, IRefreshable refreshable)
    {
      try
      {
        await _client.Child("Tasks\\" + taskID.ToString()).OnceSingleAsync<TasksModel>().ContinueWith((t) =>
        {
          _sqlite.SaveItem(new TaskDBModel()
          {
            ID = t.Result.ID,
            JSON = JsonConvert.SerializeObject(t.Result)
          }, true);

          var reminderService = DependencyService.Get<IReminderUtil>();
          reminderService.AddEvent(t.Result);

          if (refreshable != null)
            Device.BeginInvokeOnMainThread(() => refreshable.refresh());
        });
      }
      catch { }
    }

    /// <summary>
    /// Subscribes on a pool thread to the user's summary nodes. Each insert or update fetches the
    /// full task and caches it, then replaces or adds the list entry by ID on the main thread. Any
    /// other event type is treated as a deletion.
    /// </summary>
    public async void listenTasks(ObservableCollection<ListModel> _listReference)
    {
      try
      {
        await Task.Run(() =>
        {
          _client.Child(_userPhoneNumber + "\\Tasks").OrderBy("Title").AsObservable<TaskInfoModel>()
          .Subscribe(onNext: data =>
          {
            if (data.EventType == Firebase.Xamarin.Database.Streaming.FirebaseEventType.InsertOrUpdate)
            {
              // Result blocks the callback until the full task has been read, so the cache write
              // below sees the fetched value.
              var task = _client.Child("Tasks\\" + data.Key).OnceSingleAsync<TasksModel>();

              _sqlite.SaveItem(new TaskDBModel()
              {
                ID = data.Object.ID,
                JSON = JsonConvert.SerializeObject(task.Result)
              }, true);

              Device.BeginInvokeOnMainThread(() =>
              {
                // Entries added here have no OrderDate, and both branches append at the end, so an
                // updated task moves to the bottom of the list.
                if (_listReference.Where(x => x.ID == data.Object.ID).Count() == 0)
                {
                  _listReference.Add(new ListModel()
                  {
                    ID = data.Object.ID,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(data.Object.Assigner),
                    IsGroup = 2,
                    IsLate = Util.IsLate(data.Object.EndDate, data.Object.IsCompleted).Result,
                    Readed = true,
                    Summary = Util.GetDueString(data.Object.StartDate, data.Object.EndDate, data.Object.IsCompleted).Result,
                    Title = data.Object.Title,
                    TextColor = Util.IsLate(data.Object.EndDate, data.Object.IsCompleted).Result ? "#ffd3d3" : "Transparent"
                  });
                }
                else
                {
                  // Removing and then re-adding the entry lets the list observe a single
                  // replacement.
                  _listReference.Remove(_listReference.Where(x => x.ID == data.Object.ID).FirstOrDefault());
                  _listReference.Add(new ListModel()
                  {
                    ID = data.Object.ID,
                    Image = DependencyService.Get<IMultimediaUtil>().getProfileImage(data.Object.Assigner),
                    IsGroup = 2,
                    IsLate = Util.IsLate(data.Object.EndDate, data.Object.IsCompleted).Result,
                    Readed = true,
                    Summary = Util.GetDueString(data.Object.StartDate, data.Object.EndDate, data.Object.IsCompleted).Result,
                    Title = data.Object.Title,
                    TextColor = Util.IsLate(data.Object.EndDate, data.Object.IsCompleted).Result ? "#ffd3d3" : "Transparent"
                  });
                }
              });
            }
            else
            {
              // The node key is parsed as the task Guid both to delete the cache row and to find
              // the list entry.
              _sqlite.GetQueriedItems<TaskDBModel>("DELETE FROM TaskDB WHERE ID = ?", Guid.Parse(data.Key));
              Device.BeginInvokeOnMainThread(() => _listReference.Remove(_listReference.Where(x => x.ID == Guid.Parse(data.Key)).FirstOrDefault()));
            }
          });
        });
      }
      catch (Exception e) { }
    }

    /// <summary>
    /// Returns the cached copy when there is one, with no network call. On a miss it reads
    /// Firebase, caches the result and returns it. Any exception gives null.
    /// </summary>
    public async Task<TasksModel> GetTask(Guid taskID)
    {
      try
      {
        var dbModel = await _getFromSQLite(taskID);

        if (dbModel == null)
        {
          var value = await _client.Child("Tasks\\" + taskID.ToString()).OnceSingleAsync<TasksModel>();

          _sqlite.SaveItem(new TaskDBModel()
          {
            ID = value.ID,
            JSON = JsonConvert.SerializeObject(value)
          }, true);

          return value;
        }
        else
          return dbModel;
      }
      catch (Exception e)
      {
        return null;
      }
    }

    /// <summary>
    /// Projects every cached full task into a summary. If the cache read returns null, the loop
    /// throws and an empty collection is returned.
    /// </summary>
    public async Task<ObservableCollection<TaskInfoModel>> GetCalendarTasks()
    {
      try
      {
        ObservableCollection<TaskInfoModel> models = new ObservableCollection<TaskInfoModel>();
        var tasks = await _getFromSQLite();

        foreach (var task in tasks)
        {
          models.Add(new TaskInfoModel()
          {
            ID = task.ID,
            Assigned = task.Assigned,
            Assigner = task.Assigner,
            Description = task.Description,
            EndDate = task.EndDate,
            IsCompleted = task.IsCompleted,
            StartDate = task.StartDate,
            Title = task.Title
          });
        }

        return models;
      }
      catch
      {
        return new ObservableCollection<TaskInfoModel>();
      }
    }

    /// <summary>
    /// Returns null if any row fails to deserialize, not a partial list.
    /// </summary>
    private async Task<List<TasksModel>> _getFromSQLite()
    {
      try
      {
        List<TasksModel> tasks = new List<TasksModel>();
        var models = _sqlite.GetItems<TaskDBModel>();

        foreach (TaskDBModel model in models)
        {
          // Newtonsoft writes a null model as the text "null", for example after a Firebase read
          // that found nothing. Such rows are skipped along with rows whose JSON is null.
          if (model.JSON != null && model.JSON != "null")
          {
            var task = JsonConvert.DeserializeObject<TasksModel>(model.JSON);
            tasks.Add(task);
          }
        }

        return tasks;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Only the first matching row is used. A missing row gives null, and so does a row holding
    /// "null", since it deserializes to null. Either way GetTask then fetches from Firebase again.
    /// </summary>
    private async Task<TasksModel> _getFromSQLite(Guid ID)
    {
      try
      {
        var models = _sqlite.GetQueriedItems<TaskDBModel>("SELECT * FROM TaskDB WHERE ID = ?", ID);

        if (models != null && models.FirstOrDefault() != null)
          return JsonConvert.DeserializeObject<TasksModel>(models.FirstOrDefault().JSON);
        else
          return null;
      }
      catch {
        return null;
      }
    }
  }
}
