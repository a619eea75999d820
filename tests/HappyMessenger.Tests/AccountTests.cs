using System;
using System.IO;
using System.Linq;
using HappyMessengerLibrary.Base;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HappyMessenger.Tests
{
    // Issue 3: profile, settings and contacts on two phones (Ali, Veli) against one server stand-in.
    public class AccountTests : IClassFixture<AccountTests.Two>
    {
        /// <summary>
        /// xUnit creates this class fixture once for all tests in AccountTests and disposes it
        /// afterwards, so the server and both phones are shared.
        /// </summary>
        public class Two : IDisposable
        {
            public readonly ServerStandIn S = new ServerStandIn();
            /// <summary>
            /// The numbers are in international form with no plus sign. N[i] belongs to P[i], with
            /// Ali first.
            /// </summary>
            public readonly string[] N = { "905551110001", "905551110002" };
            public readonly Phone[] P;
            public Two() { P = Ui.Phones(S, new[] { "Ali", "Veli" }, N); }
            /// <summary>
            /// Both phones are disposed before the server they talk to.
            /// </summary>
            public void Dispose() { foreach (var p in P) p.Dispose(); S.Dispose(); }
        }

        readonly Two _t;
        readonly Phone _ali;
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one.
        /// </summary>
        public AccountTests(Two t) { _t = t; _ali = t.P[0]; Ui.Home(_ali, 0); Ui.Home(t.P[1], 0); }

        /// <summary>
        /// Opens settings and then the given entry of SettingsListView. The indices follow the
        /// order checked in SettingsShowsProfileAndEveryEntryOpensItsPage: 0 EditProfile, 1
        /// FeedbackView, 2 FindPhoneView, 3 AboutView.
        /// </summary>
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
            // The contact is checked in three places: the server's Contacts node under Ali's
            // number, Ali's local Contacts table, and the list after a refresh.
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
            // The thumbnail's storage URL has the slash in "Profile/" encoded as %2F.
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
            // The success alert has to be answered before the settings screen is read again.
            _ali.Do("answer Tamam");
            var screen = Ui.Until(_ali, "Label [profileDisplayName]: Ali Can");
            Assert.Contains("Label [profileStatus]: Bugün meşgulüm", screen);
            var profile = _t.S.Get("Profile/" + _t.N[0]);
            Assert.Equal("Ali Can", (string)profile["DisplayName"]);
            Assert.Equal("Bugün meşgulüm", (string)profile["Status"]);

            _ali.Do("item SettingsListView 0");
            // Tapping the image leaves a pending picker activity, and the next command answers it
            // with a generated photo.
            Assert.Contains("waiting: ", _ali.Do("tap profileImage"));
            _ali.Do("file " + Ui.Photo(_ali));
            Ui.Until(_ali, "Profile%2F" + _t.N[0] + ".jpg?alt=media");
            // Besides the full image, a _thumb object must also be served from storage with status
            // 200.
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
            // After the tap the button shows the unblock text, and the server stores IsDisabled
            // true under Blocked/Ali's number/Veli's number.
            Assert.Contains("Button [profileDisableBtn]: Engellemeyi Kaldır", _ali.Do("tap profileDisableBtn"));
            Assert.True((bool)Ui.Db(_t.S, "Blocked/" + _t.N[0] + "/" + _t.N[1], x => x != null)["IsDisabled"]);
            _ali.Do("back");
            _ali.Do("tap userInfo");
            // Reopening the profile page must still show the unblock text, so the block state
            // lasts beyond the page.
            Ui.Until(_ali, "Button [profileDisableBtn]: Engellemeyi Kaldır");

            Assert.Contains("Button [profileDisableBtn]: Engelle", _ali.Do("tap profileDisableBtn"));
            // Unblocking removes the node instead of setting IsDisabled to false.
            Assert.Null(Ui.Db(_t.S, "Blocked/" + _t.N[0] + "/" + _t.N[1], x => x == null));
        }

        [Fact]
        public void FindPhoneFindsUsersOnly()
        {
            Settings(2);
            // The local form with spaces, 0555 111 00 02, must find the same user as 905551110002.
            // Later cases check that an empty search and an unknown number give zero rows.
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
            // An empty form shows an error alert and sends nothing.
            Assert.Contains("alert: Hata - Lütfen formu doldurun.", _ali.Do("tap sendBtn"));
            _ali.Do("answer Tamam");
            _ali.Do("type feedbackInput Harika bir uygulama");
            Assert.Contains("Gönderildi!", _ali.Do("tap sendBtn"));
            _ali.Do("answer Tamam");
            Ui.Until(_ali, "== SettingsView");
            // Reads every feedback entry from the server and looks for one with this message and
            // Ali's number.
            var all = JArray.Parse(_t.S.Http.GetStringAsync(_t.S.Url + "Common/Feedback").Result);
            Assert.Contains(all, f => (string)f["Message"] == "Harika bir uygulama" && (string)f["PhoneNumber"] == _t.N[0]);
        }

        [Fact]
        public void AboutAndMobileCard()
        {
            // The version must contain at least two dot-separated numbers.
            Assert.Matches(@"Label \[versionLabel\]: \d+\.\d+", Settings(3));
            Ui.Home(_ali, 0);
            _ali.Do("tap mobilecard");
            // The barcode must be a stream of at least one byte, because [1-9]\d* rules out 0.
            Assert.Matches(@"Image \[barcodeImage\]: Stream: [1-9]\d* bytes", Ui.Until(_ali, "Stream:"));
        }
    }

    // The display-name lookup the chat list and group pages use (the app's own SQLite, in this process).
    [Collection("android")]
    public class DisplayNameTests
    {
        /// <summary>
        /// The unused device parameter makes xUnit launch the app on the android fixture first and
        /// run this test one at a time with the other android tests.
        /// </summary>
        public DisplayNameTests(AndroidDevice device) { }

        [Fact]
        public void ContactNameGroupNameOrFallback()
        {
            var db = SqliteDatabase.Instance;
            var group = new GroupsModel { ID = Guid.NewGuid(), GroupName = "Aile", Owner = "905551110009" };
            db.SaveItem(new ContactsModel { PhoneNumber = "905551110008", DisplayName = "Rehberdeki Ad" });
            db.SaveItem(group);
            var c = new ContactsController();
            // A saved contact's name wins over the given profile name, and an unknown number falls
            // back to it. With type 1, a saved group's ID gives its group name, and an unknown ID
            // gives "Grup".
            Assert.Equal("Rehberdeki Ad", c.getDisplayName("905551110008", 0, "Profil Adı"));
            Assert.Equal("Profil Adı", c.getDisplayName("905551110007", 0, "Profil Adı"));
            Assert.Equal("Aile", c.getDisplayName(group.ID.ToString(), 1, null));
            Assert.Equal("Grup", c.getDisplayName(Guid.NewGuid().ToString(), 1, null));
        }
    }
}
