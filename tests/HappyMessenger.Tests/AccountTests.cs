using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xunit;

namespace HappyMessenger.Tests
{
    static class Ui
    {
        // Signed-in phones, each with the others in its address book and its contacts synced.
        public static Phone[] Phones(ServerStandIn server, string[] names, string[] numbers)
        {
            var phones = new Phone[names.Length];
            Parallel.For(0, names.Length, i =>
            {
                phones[i] = server.Phone(string.Join("\n", names.Select((n, j) => n + ";" + numbers[j]).Where((l, j) => j != i)));
                phones[i].SignIn(numbers[i], names[i]);
                phones[i].Do("tab 1");
                phones[i].Do("tap refresh");
                Until(phones[i], "| " + names[i == 0 ? 1 : 0] + " |");
            });
            return phones;
        }

        public static string Until(Phone p, string text, bool present = true)
        {
            for (int i = 0; i < 50 && p.Screen.Contains(text) != present; i++) p.Do("wait 200");
            Assert.True(p.Screen.Contains(text) == present, (present ? "missing " : "still there ") + text + "\n" + p.Screen);
            return p.Screen;
        }

        // Back to MainView on the given tab (open alerts answered with their first button).
        public static void Home(Phone p, int tab)
        {
            Match m;
            for (int i = 0; i < 5 && (m = Regex.Match(p.Screen, @"^alert: .*?\[([^\]]+)\]", RegexOptions.Multiline)).Success; i++) p.Do("answer " + m.Groups[1].Value);
            for (int i = 0; i < 8 && p.Screen.Contains("back stack:"); i++) p.Do("back");
            p.Do("tab " + tab);
        }

        // Index of the list row that shows this text.
        public static int Row(Phone p, string text)
        {
            var m = Regex.Match(Until(p, text), @"^\s+\[(\d+)\] .*" + Regex.Escape(text), RegexOptions.Multiline);
            Assert.True(m.Success, text + "\n" + p.Screen);
            return int.Parse(m.Groups[1].Value);
        }

        // The app's own database on that phone.
        public static SQLite.SQLiteConnection Sqlite(Phone p) =>
            new SQLite.SQLiteConnection(Directory.GetFiles(p.DataDir, "HappyMessenger.db3", SearchOption.AllDirectories).Single());

        // A picture file in the phone's folder, for `file PATH`.
        public static string Photo(Phone p)
        {
            var path = Path.Combine(p.DataDir, "photo.jpg");
            using (var bitmap = new SKBitmap(300, 200))
            {
                bitmap.Erase(SKColors.Orange);
                File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            }
            return path;
        }

        public static JToken Db(ServerStandIn s, string path, Func<JToken, bool> ready)
        {
            var token = s.Get(path);
            for (int i = 0; i < 50 && !ready(token); i++) { Thread.Sleep(200); token = s.Get(path); }
            return token;
        }
    }

    // Issue 3: profile, settings and contacts on two phones (Ali, Veli) against one server stand-in.
    public class AccountTests : IClassFixture<AccountTests.Two>
    {
        public class Two : IDisposable
        {
            public readonly ServerStandIn S = new ServerStandIn();
            public readonly string[] N = { "905551110001", "905551110002" };
            public readonly Phone[] P;
            public Two() { P = Ui.Phones(S, new[] { "Ali", "Veli" }, N); }
            public void Dispose() { foreach (var p in P) p.Dispose(); S.Dispose(); }
        }

        readonly Two _t;
        readonly Phone _ali;
        public AccountTests(Two t) { _t = t; _ali = t.P[0]; Ui.Home(_ali, 0); Ui.Home(t.P[1], 0); }

        string Settings(int item)
        {
            _ali.Do("tap settings");
            return _ali.Do("item SettingsListView " + item);
        }

        [Fact]
        public void ContactsTabListsAppUsersAndOpensChatAndNewGroup()
        {
            Ui.Home(_ali, 1);
            var row = Ui.Row(_ali, "| Veli |");
            Assert.Equal("Veli", (string)_t.S.Get(_t.N[0] + "/Contacts/" + _t.N[1])["DisplayName"]);
            using (var db = Ui.Sqlite(_ali))
                Assert.Equal("Veli", db.Query<ContactsModel>("SELECT * FROM Contacts WHERE PhoneNumber = ?", _t.N[1]).Single().DisplayName);
            Assert.Contains("| Veli |", _ali.Do("tap refresh"));
            Assert.Contains("== MessagesView: Veli", _ali.Do("item ContactsListView " + row));
            Ui.Home(_ali, 1);
            Assert.Contains("== AddGroupView: Grup Ekle", _ali.Do("tap addGroupBtn"));
        }

        [Fact]
        public void SettingsShowsProfileAndEveryEntryOpensItsPage()
        {
            var screen = _ali.Do("tap settings");
            Assert.Contains("Label [profilePhone]: " + _t.N[0], screen);
            Assert.Contains("Label [profileStatus]: " + (string)_t.S.Get("Profile/" + _t.N[0])["Status"], screen);
            Assert.Contains("Profile%2F" + _t.N[0] + "_thumb.jpg", screen);
            string[] pages = { "EditProfile", "FeedbackView", "FindPhoneView", "AboutView" };
            for (int i = 0; i < pages.Length; i++)
            {
                Assert.Contains("== " + pages[i] + ":", _ali.Do("item SettingsListView " + i));
                _ali.Do("back");
            }
        }

        [Fact]
        public void EditProfileSavesNameStatusAndPicture()
        {
            Settings(0);
            _ali.Do("type profileDisplayName Ali Can");
            _ali.Do("type profileStatus Bugün meşgulüm");
            Assert.Contains("Profil başarıyla güncellendi.", _ali.Do("tap saveBtn"));
            _ali.Do("answer Tamam");
            var screen = Ui.Until(_ali, "Label [profileDisplayName]: Ali Can");
            Assert.Contains("Label [profileStatus]: Bugün meşgulüm", screen);
            var profile = _t.S.Get("Profile/" + _t.N[0]);
            Assert.Equal("Ali Can", (string)profile["DisplayName"]);
            Assert.Equal("Bugün meşgulüm", (string)profile["Status"]);

            _ali.Do("item SettingsListView 0");
            _ali.Do("type profileDisplayName ");
            Assert.Contains("alert: Hata - Hata oluştu! Daha sonra tekrar deneyin.", _ali.Do("tap saveBtn"));
            _ali.Do("answer Tamam");
            Assert.Equal("Ali Can", (string)_t.S.Get("Profile/" + _t.N[0])["DisplayName"]);

            Assert.Contains("waiting: ", _ali.Do("tap profileImage"));
            _ali.Do("file " + Ui.Photo(_ali));
            Ui.Until(_ali, "Profile%2F" + _t.N[0] + ".jpg?alt=media");
            Assert.Equal(200, (int)_t.S.Http.GetAsync(_t.S.Url + "v0/b/happymessenger/o/Profile%2F" + _t.N[0] + "_thumb.jpg?alt=media").Result.StatusCode);
        }

        [Fact]
        public void ContactProfileBlocksAndUnblocks()
        {
            Ui.Home(_ali, 1);
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Veli |"));
            _ali.Do("tap userInfo");
            var screen = Ui.Until(_ali, "Button [profileDisableBtn]: Engelle");
            Assert.Contains("== ProfileView: Veli", screen);
            Assert.Contains("Label [profilePhone]: " + _t.N[1], screen);
            Assert.Contains("Button [profileDisableBtn]: Engellemeyi Kaldır", _ali.Do("tap profileDisableBtn"));
            Assert.True((bool)Ui.Db(_t.S, "Blocked/" + _t.N[0] + "/" + _t.N[1], x => x != null)["IsDisabled"]);
            _ali.Do("back");
            _ali.Do("tap userInfo");
            Ui.Until(_ali, "Button [profileDisableBtn]: Engellemeyi Kaldır");

            // Blocked: Veli's message does not reach Ali; unblocked: it does.
            var veli = _t.P[1];
            Ui.Home(veli, 1);
            veli.Do("item ContactsListView " + Ui.Row(veli, "| Ali |"));
            veli.Do("type msgInput engelli");
            veli.Do("tap sendBtn");
            Ui.Db(_t.S, _t.N[1] + "/Messages/" + _t.N[0], x => x != null);
            Assert.Null(_t.S.Get(_t.N[0] + "/Messages/" + _t.N[1]));

            Assert.Contains("Button [profileDisableBtn]: Engelle", _ali.Do("tap profileDisableBtn"));
            Assert.Null(Ui.Db(_t.S, "Blocked/" + _t.N[0] + "/" + _t.N[1], x => x == null));
            veli.Do("type msgInput serbest");
            veli.Do("tap sendBtn");
            Assert.Contains("serbest", Ui.Db(_t.S, _t.N[0] + "/Messages/" + _t.N[1], x => x != null).ToString());
        }

        [Fact]
        public void FindPhoneFindsUsersOnly()
        {
            Settings(2);
            _ali.Do("type searchPhoneInput 0555 111 00 02");
            _ali.Do("tap searchBtn");
            Ui.Until(_ali, "| Veli | " + _t.N[1]);
            _ali.Do("type searchPhoneInput ");
            _ali.Do("tap searchBtn");
            Ui.Until(_ali, "ListView [LookupListView]: 0 items");
            _ali.Do("type searchPhoneInput 905551110002");
            _ali.Do("tap searchBtn");
            Ui.Until(_ali, "ListView [LookupListView]: 1 items");
            _ali.Do("type searchPhoneInput 0555 999 88 77");
            _ali.Do("tap searchBtn");
            Ui.Until(_ali, "ListView [LookupListView]: 0 items");
        }

        [Fact]
        public void FeedbackReachesServer()
        {
            Settings(1);
            Assert.Contains("alert: Hata - Lütfen formu doldurun.", _ali.Do("tap sendBtn"));
            _ali.Do("answer Tamam");
            _ali.Do("type feedbackInput Harika bir uygulama");
            Assert.Contains("Gönderildi!", _ali.Do("tap sendBtn"));
            _ali.Do("answer Tamam");
            Ui.Until(_ali, "== SettingsView");
            var all = JArray.Parse(_t.S.Http.GetStringAsync(_t.S.Url + "Common/Feedback").Result);
            Assert.Contains(all, f => (string)f["Message"] == "Harika bir uygulama" && (string)f["PhoneNumber"] == _t.N[0]);
        }

        [Fact]
        public void AboutTermsAndMobileCard()
        {
            Assert.Matches(@"Label \[versionLabel\]: \d+\.\d+", Settings(3));
            Ui.Home(_ali, 0);
            _ali.Do("tap mobilecard");
            Assert.Matches(@"Image \[barcodeImage\]: Stream: [1-9]\d* bytes", Ui.Until(_ali, "Stream:"));
            using (var phone = _t.S.Phone())
            {
                Assert.Contains("== TermsView: Kullanım Koşulları", phone.Screen);
                Assert.Contains("👥 Kişiler :", phone.Screen);
                Assert.Contains("== LoginView", phone.Do("tap acceptBtn"));
            }
        }
    }

    // The display-name lookup the chat list and group pages use (the app's own SQLite, in this process).
    [Collection("android")]
    public class DisplayNameTests
    {
        public DisplayNameTests(AndroidDevice device) { }

        [Fact]
        public void ContactNameGroupNameOrFallback()
        {
            var db = SqliteDatabase.Instance;
            var group = new GroupsModel { ID = Guid.NewGuid(), GroupName = "Aile", Owner = "905551110009" };
            db.SaveItem(new ContactsModel { PhoneNumber = "905551110008", DisplayName = "Rehberdeki Ad" });
            db.SaveItem(group);
            var c = new ContactsController();
            Assert.Equal("Rehberdeki Ad", c.getDisplayName("905551110008", 0, "Profil Adı"));
            Assert.Equal("Profil Adı", c.getDisplayName("905551110007", 0, "Profil Adı"));
            Assert.Equal("Aile", c.getDisplayName(group.ID.ToString(), 1, null));
            Assert.Equal("Grup", c.getDisplayName(Guid.NewGuid().ToString(), 1, null));
        }
    }
}
