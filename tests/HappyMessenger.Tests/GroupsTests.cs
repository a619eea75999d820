using System;
using System.IO;
using System.Linq;
using HappyMessengerLibrary.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HappyMessenger.Tests
{
    // Issue 6: groups on three phones (Ali owns the groups, Veli and Ceyda are members) against one server stand-in.
    public class GroupsTests : IClassFixture<GroupsTests.Three>
    {
        public class Three : IDisposable
        {
            public readonly ServerStandIn S = new ServerStandIn();
            public readonly string[] N = { "905552220001", "905552220002", "905552220003" };
            public readonly Phone[] P;
            /// <summary>
            /// Ui.Phones signs the phones in array order and gives each the other two in its
            /// address book, so P[i] belongs to N[i]; index 0 is the group owner in every test, 1
            /// and 2 the members.
            /// </summary>
            public Three() { P = Ui.Phones(S, new[] { "Ali", "Veli", "Ceyda" }, N); }
            public void Dispose() { foreach (var p in P) p.Dispose(); S.Dispose(); }
        }

        readonly Three _t;
        readonly ServerStandIn _s;
        readonly Phone _ali, _veli, _ceyda;
        public GroupsTests(Three t)
        {
            // These are shortcuts into the shared fixture; the same phones carry state from one
            // test into the next.
            _t = t; _s = t.S; _ali = t.P[0]; _veli = t.P[1]; _ceyda = t.P[2];
            // Ui.Home answers any alert a previous test left open and backs out of pushed pages
            // before picking the tab.
            foreach (var p in t.P) Ui.Home(p, 0);
        }

        // The groups whose member Veli is in Ali's own database.
        System.Collections.Generic.List<string> VelisGroups()
        {
            // Reads the owner's local database rather than the server. The IDs are sorted so two
            // calls can be compared as equal lists.
            using (var db = Ui.Sqlite(_ali))
                return db.Query<GroupMembersModel>("SELECT * FROM GroupMembers WHERE PhoneNumber = ?", _t.N[1]).Select(m => m.GroupID.ToString()).OrderBy(g => g).ToList();
        }

        /// <summary>
        /// Polls the server's copy of one phone's conversation with the group, up to 50 reads 200
        /// ms apart, until its JSON text contains the text. If that never happens it returns the
        /// last JSON read, or an empty string for a missing node, so the caller's Contains assert
        /// fails showing that content.
        /// </summary>
        string Conversation(int phone, string gid, string text) =>
            Ui.Db(_s, _t.N[phone] + "/Messages/" + gid + "/Conversions", x => x != null && x.ToString().Contains(text))?.ToString() ?? "";

        // Ali makes a group of Veli and Ceyda on AddGroupView; returns its ID.
        string CreateGroup(string name)
        {
            Ui.Home(_ali, 1);
            _ali.Do("tap addGroupBtn");
            // The closing bar in the search text makes the row match a contact name as a whole
            // cell, not a longer name that starts with it.
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Veli |"));
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Ceyda |"));
            _ali.Do("type addGroupInput " + name);
            // The save is asserted here so a failed save stops the test before the server lookup
            // below.
            Assert.Contains("alert: Grup Ekle - Grup başarıyla eklendi", _ali.Do("tap saveBtn"));
            _ali.Do("answer Tamam");
            // The group ID exists only on the server: this waits until a Groups child carries the
            // name, then takes it. Single throws if two groups share a name, which is why each
            // test uses a new one against the shared server.
            var group = Ui.Db(_s, "Groups", x => x != null && x.Children<JProperty>().Any(g => (string)g.Value["GroupName"] == name))
                .Children<JProperty>().Single(g => (string)g.Value["GroupName"] == name);
            // The property name is the group ID; the SQLite checks parse it as a Guid.
            return group.Name;
        }

        // Opens the group's chat from the contacts tab, then its profile.
        static string Open(Phone p, string name)
        {
            Ui.Home(p, 1);
            // Refresh plus a short wait lets the contacts tab pick up groups made since the phone
            // last loaded it.
            p.Do("tap refresh");
            p.Do("wait 500");
            p.Do("item ContactsListView " + Ui.Row(p, "| " + name));
            // The profile is reached through the group chat; the returned screen is the one
            // showing the group name, whose member list callers read.
            p.Do("tap userInfo");
            return Ui.Until(p, "Label [profileDisplayName]: " + name);
        }

        [Fact]
        public void CreateGroupNeedsNameAndTwoMembers()
        {
            Ui.Home(_ali, 1);
            _ali.Do("tap addGroupBtn");
            // A name with only one member chosen is refused.
            _ali.Do("type addGroupInput Kahve");
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Veli |"));
            Assert.Contains("alert: Hata - Görev şartları yerine getirilmedi.", _ali.Do("tap saveBtn"));
            _ali.Do("answer Tamam");
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Ceyda |"));
            // Then both members with the name set to empty is refused as well.
            _ali.Do("type addGroupInput ");
            Assert.Contains("alert: Hata - Görev şartları yerine getirilmedi.", _ali.Do("tap saveBtn"));
            _ali.Do("answer Tamam");
            // Neither refusal may leave a group on the server; a missing Groups node is treated as
            // an empty one.
            Assert.DoesNotContain("Kahve", _s.Get("Groups")?.ToString() ?? "");
            // Leaves the add-group page so CreateGroup starts again from the main view.
            _ali.Do("back");

            var gid = CreateGroup("Kahve");
            var group = _s.Get("Groups/" + gid);
            Assert.Equal(_t.N[0], (string)group["Owner"]);
            // The server member list holds all three numbers, owner included; both sides are
            // sorted so property order does not matter.
            Assert.Equal(_t.N.OrderBy(n => n), ((JObject)group["GroupMembers"]).Properties().Select(m => m.Name).OrderBy(n => n));
            Assert.Equal("Kahve", (string)_s.Get(_t.N[1] + "/Groups/" + gid)["GroupName"]);
            // The member is notified by push on the topic named after its phone number.
            Assert.Contains(_s.Pushes(_t.N[2]), x => (string)x["data"]["RawMessage"] == "Ali sizi Kahve grubuna ekledi.");
            using (var db = Ui.Sqlite(_ali))
            {
                Assert.Equal("Kahve", db.Query<GroupsModel>("SELECT * FROM Groups WHERE ID = ?", Guid.Parse(gid)).Single().GroupName);
                // The owner stores one row per member, owner included, hence 3.
                Assert.Equal(3, db.Query<GroupMembersModel>("SELECT * FROM GroupMembers WHERE GroupID = ?", Guid.Parse(gid)).Count);
            }
            foreach (var p in new[] { _veli, _ceyda })
            {
                Ui.Home(p, 1);
                p.Do("tap refresh");
                Ui.Until(p, "| Kahve");
            }
        }

        [Fact]
        public void GroupMessageReachesEveryMemberWithSenderName()
        {
            var gid = CreateGroup("Futbol");
            Ui.Home(_ceyda, 1);
            _ceyda.Do("tap refresh");
            _ceyda.Do("wait 500");
            // A direct message between the two members comes first, so the group chat can later be
            // shown to leave it out.
            _ceyda.Do("item ContactsListView " + Ui.Row(_ceyda, "| Veli |"));
            _ceyda.Do("type msgInput Sadece sana");
            _ceyda.Do("tap sendBtn");
            Ui.Until(_ceyda, "Sadece sana");
            Ui.Home(_ceyda, 1);
            Assert.Contains("== MessagesView: Futbol", _ceyda.Do("item ContactsListView " + Ui.Row(_ceyda, "| Futbol")));
            _ceyda.Do("type msgInput Maç saat sekizde");
            _ceyda.Do("tap sendBtn");
            // The message is copied into the owner's and the other member's conversation with the
            // group on the server.
            Assert.Contains("Maç saat sekizde", Conversation(0, gid, "Maç saat sekizde"));
            Assert.Contains("Maç saat sekizde", Conversation(1, gid, "Maç saat sekizde"));
            Ui.Home(_veli, 1);
            _veli.Do("tap refresh");
            _veli.Do("wait 500");
            // Tapping the push on the receiving member's phone opens the group chat, not a direct
            // chat.
            Assert.Contains("== MessagesView: Futbol", Ui.TapPush(_veli, "Maç saat sekizde"));
            // The group chat puts the sender's name before the text and does not contain the
            // earlier direct message.
            Assert.DoesNotContain("Sadece sana", Ui.Until(_veli, "Ceyda | Maç saat sekizde"));
        }

        [Fact]
        public void OwnerRemovesAndAddsMembersOthersCannot()
        {
            // A second group with the same members, so removing a member from one group can be
            // shown to leave the other in the owner's database.
            CreateGroup("Sınıf");
            var gid = CreateGroup("Okul");
            Open(_ceyda, "Okul");
            Assert.Contains("| Ali |", Ui.Until(_ceyda, "| Veli |"));
            // A non-owner is refused adding, removing and deleting, each with its own alert.
            Assert.Contains("Sadece grup yöneticisi kişi ekleyebilir!", _ceyda.Do("tap addMemberBtn"));
            _ceyda.Do("answer Tamam");
            Assert.Contains("Sadece grup yöneticisi kişi çıkarabilir!", _ceyda.Do("item ContactsListView " + Ui.Row(_ceyda, "| Veli |")));
            _ceyda.Do("answer Tamam");
            Assert.Contains("Sadece grup yöneticisi grubu silebilir!", _ceyda.Do("tap removeGroupBtn"));
            _ceyda.Do("answer Tamam");

            Open(_ali, "Okul");
            // Even the owner cannot remove the owner's own row.
            Assert.Contains("Grup yöneticisini gruptan çıkartamazsınız!", _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Ali |")));
            _ali.Do("answer Tamam");
            // Expected state after the removal: every group the member is in locally, minus this
            // one.
            var others = VelisGroups().Where(g => g != gid).ToList();
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Veli |"));
            Ui.Until(_ali, "| Veli |", false);
            Assert.Equal(others, VelisGroups());
            // The removed member gets a notice in its conversation with the group.
            Assert.Contains("Okul grubundan çıkarıldınız!", Conversation(1, gid, "grubundan çıkarıldınız"));
            // On the server the member loses its copy of the group and its member entry, while the
            // remaining member keeps its entry.
            Assert.Null(_s.Get(_t.N[1] + "/Groups/" + gid));
            Assert.Null(_s.Get("Groups/" + gid + "/GroupMembers/" + _t.N[1]));
            Assert.NotNull(_s.Get("Groups/" + gid + "/GroupMembers/" + _t.N[2]));

            // Returns from the profile to the group chat on the remaining member's phone.
            _ceyda.Do("back");
            _ceyda.Do("type msgInput Veli gitti");
            _ceyda.Do("tap sendBtn");
            // Waits for the message to reach the owner so the next check is not made before
            // delivery.
            Conversation(0, gid, "Veli gitti");
            // The removed member's node for the group exists because of the removal notice; later
            // group messages are not added to it.
            Assert.DoesNotContain("Veli gitti", _s.Get(_t.N[1] + "/Messages/" + gid).ToString());

            _ali.Do("tap addMemberBtn");
            Assert.Contains("== AddGroupMemberView", _ali.Screen);
            _ali.Do("item ContactsListView " + Ui.Row(_ali, "| Veli |"));
            _ali.Do("tap saveBtn");
            Ui.Until(_ali, "| Veli |");
            // The member's copy of the group is written again; it is polled because it may arrive
            // after the screen updates.
            Assert.NotNull(Ui.Db(_s, _t.N[1] + "/Groups/" + gid, x => x != null));
            Assert.NotNull(_s.Get("Groups/" + gid + "/GroupMembers/" + _t.N[1]));
        }

        [Fact]
        public void MemberLeavesAndOwnerDeletes()
        {
            var gid = CreateGroup("Tatil");
            Open(_ceyda, "Tatil");
            // Tapping one's own row asks to leave; answering no must bring no further alert.
            Assert.Contains("Gruptan çıkmak istediğinizden emin misiniz?", _ceyda.Do("item ContactsListView " + Ui.Row(_ceyda, "| Ceyda |")));
            Assert.DoesNotContain("alert:", _ceyda.Do("answer Hayır"));
            _ceyda.Do("item ContactsListView " + Ui.Row(_ceyda, "| Ceyda |"));
            _ceyda.Do("answer Evet");
            Assert.Contains("Ceyda gruptan ayrıldı", Conversation(0, gid, "gruptan ayrıldı"));
            Assert.Contains("Ceyda gruptan ayrıldı", Conversation(1, gid, "gruptan ayrıldı"));
            Assert.Null(_s.Get("Groups/" + gid + "/GroupMembers/" + _t.N[2]));
            // The owner's push carries the group name and a message ending in the leave notice,
            // with room for a prefix before it.
            Assert.Contains(_s.Pushes(_t.N[0]), x => (string)x["data"]["GroupName"] == "Tatil" && ((string)x["data"]["RawMessage"]).EndsWith("Ceyda gruptan ayrıldı"));

            Open(_ali, "Tatil");
            Assert.Contains("Grup silinecek devam edilsin mi?", _ali.Do("tap removeGroupBtn"));
            _ali.Do("answer Evet");
            Assert.Contains("Tatil grubu silinmiş!", Conversation(1, gid, "grubu silinmiş"));
            // Polls until the group node is gone; Db returns the last value read, so a node still
            // present fails the assert.
            Assert.Null(Ui.Db(_s, "Groups/" + gid, x => x == null));
            Assert.Null(_s.Get(_t.N[1] + "/Groups/" + gid));
        }

        [Fact]
        public void ChangeAndViewGroupPicture()
        {
            var gid = CreateGroup("Resim");
            Open(_ali, "Resim");
            // The image button waits for a file pick, printed as a waiting line.
            Assert.Contains("waiting: ", _ali.Do("tap addImageBtn"));
            Assert.Contains("Seçtiğiniz resim grup resmi olacaktır.", _ali.Do("file " + Ui.Photo(_ali)));
            _ali.Do("answer Evet");
            // The upload is expected under Profile in storage, named by the group ID.
            var url = _s.Url + "v0/b/happymessenger/o/Profile%2F" + gid + ".jpg?alt=media";
            // Polls storage up to 50 times, with a 200 ms device wait each time, until the file is
            // served.
            for (int i = 0; i < 50 && !_s.Http.GetAsync(url).Result.IsSuccessStatusCode; i++) _ali.Do("wait 200");
            Assert.True(_s.Http.GetAsync(url).Result.IsSuccessStatusCode);
            Open(_veli, "Resim");
            // A member opening the group profile image sees the same storage URL.
            Assert.Contains("ZoomableImage [image]: Uri: " + url, _veli.Do("tap profileImage"));
        }
    }
}
