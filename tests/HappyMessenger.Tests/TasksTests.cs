/*
 * Exercises the task features across three signed-in phones that share one server: adding,
 * reminding, listing, completing, reassigning, following, attaching, commenting, deleting, failing
 * offline and the calendar. xUnit builds one TasksFixture for the whole class, so every test adds
 * tasks to the same server and phones. For that reason each test uses its own task title and finds
 * its task id by that title. Add fills phone A's add form, Id reads the id back from the server's
 * Tasks node, and Listed and Open poll a phone's Tasks tab until a task shows before opening it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HappyMessenger.Tests
{
    // Three signed-in phones that have each other in their contacts: A (Ali) gives the tasks, B (Bora) and C (Cem) take them.
    public sealed class TasksFixture : IDisposable
    {
        /// <summary>
        /// Created with the fixture and disposed last, after the phones.
        /// </summary>
        public readonly ServerStandIn Server = new ServerStandIn();
        public readonly Phone A, B, C;

        public TasksFixture()
        {
            // The typed numbers start with 0, but the server keys users by the 90-prefixed forms
            // held in the constants of TasksTests.
            var phones = Ui.Phones(Server, new[] { "Ali", "Bora", "Cem" }, new[] { "05551111111", "05552222222", "05553333333" });
            (A, B, C) = (phones[0], phones[1], phones[2]);
            // Tab 2 is the Tasks tab, where Add and Listed expect every phone to start.
            foreach (var phone in phones) phone.Do("tab 2");
        }

        public void Dispose()
        {
            foreach (var phone in new[] { A, B, C }) phone.Dispose();
            Server.Dispose();
        }
    }

    public class TasksTests : IClassFixture<TasksFixture>
    {
        /// <summary>
        /// These are the server-side keys of the three users, used both as a task's Assigned value
        /// and as the first segment of each user's own copy, as in "905552222222/Tasks/{id}".
        /// </summary>
        const string Ali = "905551111111", Bora = "905552222222", Cem = "905553333333";
        readonly TasksFixture f;

        public TasksTests(TasksFixture fixture) { f = fixture; }

        // Opens the Tasks tab again until the task is listed there.
        static string Listed(Phone p, string title)
        {
            // Tries at most 40 times and returns the screen whether or not the title appeared, so
            // a caller that must see the task asserts on it.
            for (int i = 0; i < 40 && !p.Screen.Contains(title); i++) p.Do("tab 2");
            return p.Screen;
        }

        // A adds a task given to the contact at `assigned` (0 = A itself, 1 = Bora, 2 = Cem), and the app answers with `alert`.
        string Add(string title, string start = "2030-01-01", string end = "2031-05-02", int assigned = 1, string alert = "Görev başarıyla oluşturuldu.")
        {
            Ui.Home(f.A, 2);
            f.A.Do("tap add");
            f.A.Do("type taskTitle " + title);
            f.A.Do("date startDate " + start);
            f.A.Do("date endDate " + end);
            f.A.Do("pick AssignedTo " + assigned);
            f.A.Do("type description " + title + " açıklaması");
            // The save alert is checked before it is dismissed. After a successful save the
            // returned screen is the task list, for example "Rapor hazırla | Başlangıç:
            // 01.01.2030" for the default start 2030-01-01.
            Assert.Contains(alert, f.A.Do("tap saveBtn"));
            return f.A.Do("answer Tamam");
        }

        /// <summary>
        /// Tasks is an object keyed by task id, and the first entry whose Title matches is taken.
        /// First throws when nothing matches, so titles must stay unique across the shared fixture.
        /// </summary>
        string Id(string title) =>
            ((JObject)f.Server.Get("Tasks")).Properties().First(t => (string)t.Value["Title"] == title).Name;

        // Opens the task from the phone's Tasks tab once it is listed there.
        static string Open(Phone p, string title)
        {
            // Polls first so that the row exists before it is picked by its index.
            Listed(p, title);
            return p.Do("item TasksListView " + Ui.Row(p, title));
        }

        [Fact]
        public void AddTask_IsStoredPushedAndListedOnBothPhones()
        {
            var list = Add("Rapor hazırla");
            Assert.Contains("Rapor hazırla | Başlangıç: 01.01.2030", list);
            var id = Id("Rapor hazırla");
            // The task is stored once under Tasks/{id} and copied under the assignee's own node,
            // where B's list finds it.
            Assert.Equal(Bora, (string)f.Server.Get("Tasks/" + id)["Assigned"]);
            Assert.Equal("Rapor hazırla", (string)f.Server.Get(Bora + "/Tasks/" + id)["Title"]);
            Assert.Contains(f.Server.Pushes(Bora), p => (string)p["data"]["RawMessage"] == "Ali sizi Rapor hazırla görevine görevli olarak atadı");
            Assert.Contains("Rapor hazırla", Listed(f.B, "Rapor hazırla"));
        }

        [Fact]
        public void Reminders_EachTaskKeepsItsOwn()
        {
            // Adds two tasks from the same phone; the alarm must raise a notification for each, so
            // the second reminder must not replace the first.
            Add("Birinci hatırlatma");
            Add("İkinci hatırlatma");
            var due = f.A.Do("alarm");
            Assert.Contains("notification: Birinci hatırlatma: Birinci hatırlatma görevinin süresinin dolmasına 30dk kaldı.", due);
            Assert.Contains("notification: İkinci hatırlatma: İkinci hatırlatma görevinin süresinin dolmasına 30dk kaldı.", due);
        }

        [Fact]
        public void AddTask_WithoutTitleOrAssignee_IsRefused()
        {
            // The first form has no title and the second has no assignee picked, and both must be
            // refused.
            Ui.Home(f.A, 2);
            f.A.Do("tap add");
            f.A.Do("type description Açıklama");
            f.A.Do("pick AssignedTo 1");
            Assert.Contains("Formda hatalar var!", f.A.Do("tap saveBtn"));
            Ui.Home(f.A, 2);
            f.A.Do("tap add");
            f.A.Do("type taskTitle Görevsiz");
            f.A.Do("type description Açıklama");
            Assert.Contains("Formda hatalar var!", f.A.Do("tap saveBtn"));
            Ui.Home(f.A, 2);
            // Tasks can be null when no task exists yet, because test order is not fixed; hence
            // the empty-string fallback.
            Assert.DoesNotContain("Görevsiz", f.Server.Get("Tasks")?.ToString() ?? "");
        }

        [Fact]
        public void Detail_ShowsItsFourTabs_OpeningOnTheTaskTab()
        {
            Add("Dört sekme");
            var detail = Open(f.B, "Dört sekme");
            // The asterisk marks the selected tab, here the first one.
            Assert.Contains("[0] Görev* | [1] Takipçiler | [2] Ekler | [3] Yorumlar", detail);
            Assert.Contains("Label [assigner]: Ali", detail);
            Assert.Contains("Label [assigned]: Bora", detail);
            Assert.Contains("Label [description]: Dört sekme açıklaması", detail);
            var followers = f.B.Do("tab 1");
            // From the start, the follower list holds both the assigner and the assigned.
            Assert.Contains("Ali | " + Ali, followers);
            Assert.Contains("Bora (" + Bora + ") | " + Bora, followers);
            Assert.Contains("ListView [AttachmentsListView]: 0 items", f.B.Do("tab 2"));
            Assert.Contains("ListView [CommentsListView]: 0 items", f.B.Do("tab 3"));
            Ui.Home(f.B, 2);
        }

        [Fact]
        public void CompleteAndUndo_ReachTheOtherPhone()
        {
            Add("Tamamlanacak");
            var id = Id("Tamamlanacak");
            Open(f.B, "Tamamlanacak");
            // Completing replaces the remaining-time label with the completed text, sets
            // IsCompleted on the server and pushes a notice to the assigner.
            Assert.Contains("Label [remainig]: Tamamlandı", f.B.Do("tap completeTaskBtn"));
            Assert.True((bool)f.Server.Get("Tasks/" + id)["IsCompleted"]);
            Assert.Contains(f.Server.Pushes(Ali), p => (string)p["data"]["RawMessage"] == "Bora Tamamlanacak görevinin durumunu değiştirdi.");
            Ui.Home(f.B, 2);
            Open(f.A, "Tamamlanacak");
            // A waits until B's change shows before tapping again, and the second tap undoes it,
            // bringing back the start-date text.
            Ui.Until(f.A, "Label [remainig]: Tamamlandı");
            Assert.Contains("Label [remainig]: Başlangıç: 01.01.2030", f.A.Do("tap completeTaskBtn"));
            Assert.False((bool)f.Server.Get("Tasks/" + id)["IsCompleted"]);
            Ui.Home(f.A, 2);
        }

        [Fact]
        public void Reassign_GivesTheTaskToTheChosenContact()
        {
            Add("Devredilecek");
            Open(f.A, "Devredilecek");
            f.A.Do("tap assignTaskBtn");
            // Index 2 in the contact picker is Cem, following the same numbering that Add uses.
            f.A.Do("pick Assigned 2");
            Assert.Contains("Görevli başarıyla atandı!", f.A.Do("tap saveAssigned"));
            Assert.Contains("Label [assigned]: Cem", f.A.Do("answer Tamam"));
            var id = Id("Devredilecek");
            Assert.Equal(Cem, (string)f.Server.Get("Tasks/" + id)["Assigned"]);
            Assert.Contains(f.Server.Pushes(Cem), p => (string)p["data"]["RawMessage"] == "Ali sizi Devredilecek görevine görevli olarak atadı");
            Assert.Contains("Label [assigned]: Cem", Open(f.C, "Devredilecek"));
            Ui.Home(f.C, 2);
            Ui.Home(f.A, 2);
        }

        [Fact]
        public void Followers_AddOne_RemoveOne_ButNotTheAssignerOrTheAssigned()
        {
            Add("Takipli");
            var id = Id("Takipli");
            Open(f.A, "Takipli");
            f.A.Do("tab 1");
            f.A.Do("tap addFollower");
            f.A.Do("pick Followers 2");
            Assert.Contains("Cem | " + Cem, f.A.Do("tap saveFollowers"));
            Assert.NotNull(f.Server.Get(Cem + "/Tasks/" + id));
            Listed(f.C, "Takipli");
            // Rows 0 and 1 are the assigner and the assigned, and tapping either one is refused
            // with an alert. Row 2 is Cem, and removing Cem also deletes Cem's copy of the task.
            Assert.Contains("Görevlendiren kullanıcıyı takipten çıkaramazsınız!", f.A.Do("item FollowersListView 0"));
            f.A.Do("answer Tamam");
            Assert.Contains("Görevli kullanıcıyı takipten çıkartamazsınız!", f.A.Do("item FollowersListView 1"));
            f.A.Do("answer Tamam");
            f.A.Do("item FollowersListView 2");
            Ui.Until(f.A, "Cem | ", false);
            Assert.Null(f.Server.Get(Cem + "/Tasks/" + id));
            Ui.Until(f.C, "Takipli", false);
            Ui.Home(f.A, 2);
        }

        [Fact]
        public async Task Attachment_ImageIsAddedAndOpens_VideoIsRefused()
        {
            // A PNG built from the embedded bytes and a 64-byte zero-filled file named .mp4 are
            // written to a fresh temp directory, so the file command can pick them.
            var dir = Directory.CreateTempSubdirectory().FullName;
            var photo = Path.Combine(dir, "photo.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGM4EaABRww4OQAsNg8BoqhHXQAAAABJRU5ErkJggg=="));
            File.WriteAllBytes(Path.Combine(dir, "clip.mp4"), new byte[64]);
            Add("Ekli");
            Open(f.A, "Ekli");
            f.A.Do("tab 2");
            f.A.Do("tap addAttachment");
            // The video is refused before any upload prompt, while the image asks for confirmation
            // first.
            Assert.Contains("Ek olarak video gönderemezsiniz.", f.A.Do("file " + Path.Combine(dir, "clip.mp4")));
            f.A.Do("answer Tamam");
            f.A.Do("tap addAttachment");
            Assert.Contains("Seçtiğiniz dosya yüklenecek devam edilsin mi?", f.A.Do("file " + photo));
            f.A.Do("answer Evet");
            var list = Ui.Until(f.A, "_thumb.jpg");
            // The stored FileName is the base for both URLs: name + _thumb.jpg for the thumbnail
            // and name + .jpg for the full image. The full image must also download from the
            // server.
            var file = (string)f.Server.Get("Tasks/" + Id("Ekli"))["Attachments"][0]["FileName"];
            Assert.Contains("Attachments%2F" + file + "_thumb.jpg?alt=media", list);
            Assert.Contains("Attachments%2F" + file + ".jpg?alt=media", f.A.Do("item AttachmentsListView 0"));
            Assert.True((await f.Server.Http.GetAsync(f.Server.Url + "v0/b/happymessenger/o/Attachments%2F" + file + ".jpg?alt=media")).IsSuccessStatusCode);
            Ui.Home(f.A, 2);
            Open(f.B, "Ekli");
            // B lists the same thumbnail name as A.
            Assert.Contains(file + "_thumb.jpg", f.B.Do("tab 2"));
            Ui.Home(f.B, 2);
        }

        [Fact]
        public void Comment_IsAdded_ItsPushOpensTheCommentsTab()
        {
            Add("Yorumlu");
            Open(f.A, "Yorumlu");
            f.A.Do("tab 3");
            f.A.Do("tap addComment");
            f.A.Do("type Comment İlk yorum");
            Assert.Contains("Yorumunuz başarıyla eklendi", f.A.Do("tap saveCommentBtn"));
            Assert.Contains("Ali (" + Ali + ") | İlk yorum", f.A.Do("answer Tamam"));
            Assert.Equal("İlk yorum", (string)f.Server.Get("Tasks/" + Id("Yorumlu"))["Comments"][0]["Comment"]);
            Ui.Home(f.A, 2);
            // Tapping the push on B opens the task's detail with the Comments tab selected.
            var screen = Ui.TapPush(f.B, "Ali Yorumlu görevine yorum yaptı.");
            Assert.Contains("== TaskDetailView: Yorumlu", screen);
            Assert.Contains("[3] Yorumlar*", screen);
            Ui.Until(f.B, "Ali | İlk yorum");
            Ui.Home(f.B, 2);
        }

        [Fact]
        public void Delete_OnlyTheAssignerMay_AndTheTaskIsGoneFromBothPhones()
        {
            Add("Silinecek");
            var id = Id("Silinecek");
            Open(f.B, "Silinecek");
            // B is only the assigned, so deleting is refused. A, the assigner, is asked to
            // confirm, and the task then leaves the server, Bora's copy and both lists.
            Assert.Contains("Bu görevi silmek için yetkiniz yok!", f.B.Do("tap deleteTaskBtn"));
            Ui.Home(f.B, 2);
            Open(f.A, "Silinecek");
            Assert.Contains("Görev silinecek devam edilsin mi?", f.A.Do("tap deleteTaskBtn"));
            Assert.Contains("Görev başarıyla silindi!", f.A.Do("answer Evet"));
            Assert.DoesNotContain("Silinecek", f.A.Do("answer Tamam"));
            Assert.Null(f.Server.Get("Tasks/" + id));
            Assert.Null(f.Server.Get(Bora + "/Tasks/" + id));
            Ui.Until(f.B, "Silinecek", false);
        }

        [Fact]
        public void Offline_SavesEndInAnError_AndARetriedCommentIsSentOnce()
        {
            Add("Çevrimdışı");
            var id = Id("Çevrimdışı");
            // A is restarted against a free port, so its requests fail until a server is started
            // on that same port.
            var port = ServerStandIn.FreePort();
            f.A.Restart($"http://127.0.0.1:{port}/");
            try
            {
                // A create that fails must not leave the task in A's list.
                Add("Gönderilemeyen", alert: "Görev oluşturulurken bir hata oluştu!");
                Ui.Home(f.A, 2);
                Assert.DoesNotContain("Gönderilemeyen", f.A.Screen);

                Open(f.A, "Çevrimdışı");
                f.A.Do("tap assignTaskBtn");
                f.A.Do("pick Assigned 2");
                Assert.Contains("Beklenmeyen bir hata oluştu!", f.A.Do("tap saveAssigned"));
                f.A.Do("answer Tamam");
                // Back leaves the assign view for the task detail, where tab 3 is the Comments
                // tab.
                f.A.Do("back");
                f.A.Do("tab 3");
                f.A.Do("tap addComment");
                f.A.Do("type Comment Tekrar denenen yorum");
                Assert.Contains("Beklenmeyen bir hata oluştu!", f.A.Do("tap saveCommentBtn"));
                f.A.Do("answer Tamam");
                // Once a server listens on the port, tapping save again with the same text
                // succeeds. Exactly one comment is stored, so the failed attempt added none.
                using (var online = new ServerStandIn(port))
                {
                    Assert.Contains("Yorumunuz başarıyla eklendi", f.A.Do("tap saveCommentBtn"));
                    Assert.Single((JArray)online.Get("Tasks/" + id)["Comments"]);
                }
            }
            finally
            {
                // This runs even when an assertion above fails, because A is shared with every
                // later test in the class.
                f.A.Restart();
                Ui.Home(f.A, 2);
            }
        }

        [Fact]
        public void Calendar_ShowsTasksOnTheirDays_DayAddsATask_TaskOpensItsDetail()
        {
            // The task spans 2030-03-01 to 2030-03-03, so it must show on the middle day. The
            // [^;]* keeps the match from crossing a ';' into another entry.
            Add("Takvimli", "2030-03-01", "2030-03-03");
            var calendar = f.A.Do("tap calendar");
            Assert.Matches(@"2030-03-02: [^;]*Takvimli", calendar);
            var day = f.A.Do("date calendar 2030-03-02");
            Assert.Contains("[0] Görev Ekle", day);
            Assert.Contains("== TaskDetailView: Takvimli", f.A.Do("item AppointmentsListView " + Ui.Row(f.A, "Takvimli")));
            f.A.Do("back");
            // 2030-03-20 has no task, so row 0 is the add entry, and the form it opens uses that
            // day as its start date.
            f.A.Do("date calendar 2030-03-20");
            var add = f.A.Do("item AppointmentsListView 0");
            Assert.Contains("== AddTaskView", add);
            Assert.Contains("DatePicker [startDate]: 2030-03-20", add);
            Ui.Home(f.A, 2);
        }

        [Fact]
        public void DueText_MarksLateTasks_AndCompletedOnes()
        {
            // The end date 2020-01-02 is in the past, so the list shows the late text with the end
            // date as 02.01.2020. Once the task is completed, the same row shows the completed
            // text instead.
            Assert.Contains("Geçmiş | Süresi doldu: 02.01.2020", Add("Geçmiş", "2020-01-01", "2020-01-02"));
            Open(f.A, "Geçmiş");
            f.A.Do("tap completeTaskBtn");
            Ui.Home(f.A, 2);
            Ui.Until(f.A, "Geçmiş | Tamamlandı");
        }
    }
}
