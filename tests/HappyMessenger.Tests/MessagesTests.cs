using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace HappyMessenger.Tests
{
    // Issue 5: chats and messages between phones (device hosts) against one server stand-in.
    public class MessagesTests : IClassFixture<MessagesTests.Server>, IDisposable
    {
        public class Server : IDisposable
        {
            public readonly ServerStandIn Stand = new ServerStandIn();
            int _next;
            public string Number() => "90555" + Interlocked.Increment(ref _next).ToString("D7");
            public void Dispose() => Stand.Dispose();
        }

        static readonly string[] Names = { "Ali", "Bora", "Cem" };
        readonly Server _server;
        readonly ServerStandIn _s;
        Phone[] _phones = new Phone[0];
        string[] _numbers;

        public MessagesTests(Server server)
        {
            _server = server;
            _s = server.Stand;
        }

        public void Dispose()
        {
            foreach (var p in _phones) p.Dispose();
        }

        // Signed-in phones named Ali, Bora, Cem, each with the others in its address book (platform null = Android).
        Phone[] Phones(params string[] platforms)
        {
            _numbers = platforms.Select(p => _server.Number()).ToArray();
            _phones = new Phone[platforms.Length];
            Parallel.For(0, platforms.Length, i =>
            {
                _phones[i] = _s.Phone(string.Join("\n", _numbers.Select((n, j) => Names[j] + ";" + n).Where((l, j) => j != i)), platforms[i]);
                _phones[i].SignIn(_numbers[i], Names[i]);
            });
            Parallel.For(0, platforms.Length, i =>
            {
                _phones[i].Do("tab 1");
                _phones[i].Do("tap refresh");
                Until(_phones[i], platforms.Length == 1 ? "KİŞİLER" : "| " + Names[i == 0 ? 1 : 0] + " |");
                _phones[i].Do("tab 0");
            });
            return _phones;
        }

        string N(int i) => _numbers[i];

        static string Until(Phone p, string text, bool present = true)
        {
            for (int i = 0; i < 60 && p.Screen.Contains(text) != present; i++) p.Do("wait 200");
            Assert.True(p.Screen.Contains(text) == present, (present ? "missing " : "still there ") + text + "\n" + p.Screen);
            return p.Screen;
        }

        Newtonsoft.Json.Linq.JToken Db(string path, Func<Newtonsoft.Json.Linq.JToken, bool> ready)
        {
            var token = _s.Get(path);
            for (int i = 0; i < 50 && !ready(token); i++) { Thread.Sleep(200); token = _s.Get(path); }
            return token;
        }

        // Opens the chat with the contact at that index of the KİŞİLER tab.
        static string Chat(Phone p, int contact)
        {
            p.Do("tab 1");
            return p.Do("item ContactsListView " + contact);
        }

        static string Send(Phone p, string text)
        {
            p.Do("type msgInput " + text);
            return p.Do("tap sendBtn");
        }

        static string File(string name, byte[] bytes)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        [Fact]
        public void ChatsListShowsLastMessageUnreadCountNewestFirstAndDeletes()
        {
            var p = Phones(null, null, null);
            Chat(p[1], 0);
            Send(p[1], "Bora yazdı");
            Chat(p[2], 0);
            Send(p[2], "Cem birinci");
            Send(p[2], "Cem ikinci");
            var list = Until(p[0], "Cem ikinci | ");
            Assert.Contains("Bora | Bora yazdı", list);
            Assert.Matches(@"\[0\] .*Cem \| Cem ikinci \| \d\d:\d\d \| 2", list);
            Assert.Matches(@"\[1\] .*Bora \| Bora yazdı \| \d\d:\d\d \| 1", list);

            p[0].Do("tap delete");
            p[0].Do("item ChatListView 0");
            Assert.Contains("Seçtiğiniz mesajlar silinecek", p[0].Screen);
            list = p[0].Do("answer Evet");
            Until(p[0], "Cem ikinci", false);
            Assert.Contains("Bora yazdı", list);
            Assert.Null(Db(N(0) + "/Messages/" + N(2), t => t == null));
            Assert.NotNull(_s.Get(N(0) + "/Messages/" + N(1)));
        }

        [Fact]
        public void TextArrivesWithStatusSentDeliveredReadAndAPush()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            var screen = Send(p[0], "Merhaba Bora");
            Assert.Matches(@"\[0\] Merhaba Bora \| \(listenmessageme.png\) \| \d\d:\d\d \| \((sent|delivered).png\)", screen);
            Until(p[0], "(delivered.png)");
            Assert.Contains(_s.Pushes(N(1)), x => (string)x["data"]["Message"] == "Merhaba Bora" && (string)x["data"]["From"] == N(0));

            Until(p[1], "Ali | Merhaba Bora");
            screen = p[1].Do("item ChatListView 0");
            Assert.Contains("[0] Merhaba Bora | (listenmessageop.png)", screen);
            Until(p[0], "(read.png)");
            var stored = Db(N(0) + "/Messages/" + N(1) + "/Conversions", t => t?.First?.First?["Status"]?.ToObject<int>() == 2);
            Assert.Equal(2, (int)stored.First.First["Status"]);

            screen = p[0].Do("tap sendBtn");
            Assert.Contains("alert: Error - Please provide message.", screen);
            p[0].Do("answer OK");
            Until(p[0], "MessageListView]: 1 items");
        }

        [Fact]
        public void PhotoVideoVoiceAndLocationArriveAndOpen()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap cameraBtn");
            Until(p[0], "waiting: activity android.media.action.STILL_IMAGE_CAMERA");
            p[0].Do("file " + File("photo.png", Png));
            Until(p[0], "_thumb.jpg");
            p[0].Do("tap sendBtn");
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap imageBtn");
            p[0].Do("file " + File("gallery.png", Png));
            Until(p[0], "selectedAttachment]: Uri:");
            p[0].Do("tap sendBtn");
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap imageBtn");
            p[0].Do("file " + File("clip.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 }));
            Until(p[0], "selectedAttachment]: fakevideo.png");
            p[0].Do("tap sendBtn");
            p[0].Do("tap microphoneBtn");
            p[0].Do("tap microphoneBtn");
            Until(p[0], "selectedAttachment]: fakeaudioblack.png");
            p[0].Do("tap sendBtn");
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap locationBtn");
            Until(p[0], "selectedAttachment]: fakelocation.png");
            p[0].Do("tap sendBtn");
            Until(p[0], "[4] (fakelocation.png)");

            Until(p[1], "Ali | 📍 Konum");
            var chat = p[1].Do("item ChatListView 0");
            Assert.Matches(@"\[0\] \(Uri: http://127.0.0.1:\d+/v0/b/happymessenger/o/Attachments%2F[0-9a-f-]+_thumb.jpg\?alt=media\)", chat);
            Assert.Contains("[2] (fakevideo.png)", chat);
            Assert.Contains("[3] (fakeaudiowhite.png)", chat);
            var viewer = p[1].Do("cell MessageListView 0 0");
            Assert.Matches(@"AttachmentViewerView[\s\S]*ZoomableImage \[image\]: Uri: http://\S+Attachments%2F[0-9a-f-]+\.jpg\?alt=media", viewer);
            p[1].Do("back");
            Assert.Matches(@"AttachmentVideoViewer[\s\S]*log: playing http://\S+Attachments%2F[0-9a-f-]+\.mp4\?alt=media", p[1].Do("cell MessageListView 2 0"));
            p[1].Do("back");
            Assert.Matches(@"log: playing http://\S+Attachments%2F[0-9a-f-]+\.mp4\?alt=media", p[1].Do("cell MessageListView 3 0"));
            p[1].Do("back");
            Assert.Contains("log: OpenUri: http://maps.google.com/?daddr=41.0082,28.9784", p[1].Do("cell MessageListView 4 0"));
        }

        [Fact]
        public void DeleteTranslateListenAndSendTranslated()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            Send(p[0], "Merhaba");
            Send(p[0], "nasılsın");
            Until(p[0], "(delivered.png)");
            var id = Db(N(0) + "/Messages/" + N(1) + "/Conversions", t => t?.Count() == 2).Children<Newtonsoft.Json.Linq.JProperty>().First(x => (string)x.Value["Message"] == "Merhaba").Name;

            p[0].Do("tap deleteBtn");
            Assert.Contains("Silmek istediğiniz mesajın üstüne dokunun", p[0].Screen);
            var screen = p[0].Do("item MessageListView 0");
            Assert.DoesNotContain("Merhaba |", screen);
            Assert.Null(Db(N(0) + "/Messages/" + N(1) + "/Conversions/" + id, t => t == null));
            p[0].Do("tap deleteBtn");

            p[0].Do("tap translateBtn");
            p[0].Do("pick target 2");
            screen = p[0].Do("item MessageListView 0");
            Assert.Contains("alert:  - how are you [Dinle] [Kapat]", screen);
            Assert.Matches(@"log: playing http://127.0.0.1:\d+/translate_tts\?ie=UTF-8&q=how\+are\+you&tl=en", p[0].Do("answer Dinle"));
            Assert.Matches(@"log: playing http://\S+/translate_tts\?ie=UTF-8&q=nas%C4%B1ls%C4%B1n&tl=en", p[0].Do("cell MessageListView 0 0"));

            p[0].Do("toggle isSendTranslateSwitch");
            Send(p[0], "günaydın");
            Until(p[1], "Ali | good morning");
        }

        [Fact]
        public void ForwardFromPlayerMultiMessageAndSearch()
        {
            var p = Phones(null, null, null);
            Chat(p[0], 0);
            p[0].Do("tap microphoneBtn");
            p[0].Do("tap microphoneBtn");
            Until(p[0], "fakeaudioblack.png");
            p[0].Do("tap sendBtn");
            Assert.NotNull(Db(N(1) + "/Messages/" + N(0), t => t != null));
            Until(p[1], "Ali | 🎤 Ses");
            p[1].Do("item ChatListView 0");
            p[1].Do("cell MessageListView 0 0");
            p[1].Do("tap forwardVideoBtn");
            Assert.Contains("ForwardView: İlet", p[1].Screen);
            p[1].Do("item ContactsListView 1");
            Assert.Contains("alert:  - Mesajlar Gönderildi", p[1].Do("tap sendBtn"));
            p[1].Do("answer Tamam");
            p[1].Do("back");
            p[1].Do("back");
            Until(p[2], "Bora | 🎤 Ses");
            var forwarded = Db(N(2) + "/Messages/" + N(1) + "/Conversions", t => t != null).First.First;
            Assert.True((bool)forwarded["IsAudio"]);
            Assert.EndsWith(".mp4?alt=media", (string)forwarded["AudioFile"]);

            p[0].Do("back");
            p[0].Do("tab 0");
            p[0].Do("tap multimessage");
            p[0].Do("type multiMessageInput Toplantı üçte");
            p[0].Do("item ContactsListView 0");
            p[0].Do("item ContactsListView 1");
            Assert.Contains("Mesajlar Gönderildi", p[0].Do("tap sendBtn"));
            p[0].Do("answer Tamam");
            Until(p[1], "Ali | Toplantı üçte");
            Until(p[2], "Ali | Toplantı üçte");

            Chat(p[0], 0);
            Send(p[0], "sadece Bora");
            p[0].Do("back");
            p[0].Do("tab 0");
            p[0].Do("tap search");
            var found = p[0].Do("type searchBar sadece");
            Assert.Contains("ChatListView]: 1 items", found);
            Assert.Contains("Bora | sadece Bora", found);
            Assert.Contains("ChatListView]: 2 items", p[0].Do("type searchBar "));
        }

        [Fact]
        public void GroupMessageReachesEveryMemberUnderTheGroupKey()
        {
            var p = Phones(null, null, null);
            p[0].Do("tab 1");
            p[0].Do("tap addGroupBtn");
            p[0].Do("type addGroupInput Ekip");
            p[0].Do("item ContactsListView 0");
            p[0].Do("item ContactsListView 1");
            p[0].Do("tap saveBtn");
            p[0].Do("answer Tamam");
            p[0].Do("tap refresh");
            Until(p[0], "| Ekip");
            Assert.Contains("== MessagesView: Ekip", p[0].Do("item ContactsListView 2"));
            var screen = Send(p[0], "Herkese selam");
            Assert.Matches(@"\[0\] Herkese selam \| \(listenmessageme.png\) \| \d\d:\d\d\r?\n", screen);

            for (int i = 1; i < 3; i++)
            {
                Until(p[i], "| Herkese selam | ");
                Assert.Contains("[0] Ali | Herkese selam | (listenmessageop.png)", p[i].Do("item ChatListView 0"));
                var chats = (Newtonsoft.Json.Linq.JObject)Db(N(i) + "/Messages", t => t != null);
                var group = chats.Properties().Single();
                var message = group.Value["Conversions"].First.First;
                Assert.Equal(group.Name, (string)message["Key"]);
                Assert.Equal(1, (int)message["IsGroup"]);
                Assert.Contains(_s.Pushes(N(i)), x => (string)x["data"]["RawMessage"] == "@Ali: Herkese selam");
            }
        }

        [Fact]
        public void BlockedSenderReachesNobody()
        {
            var p = Phones(null, null);
            Chat(p[1], 0);
            p[1].Do("tap userInfo");
            Assert.Contains("Button [profileDisableBtn]: Engellemeyi Kaldır", p[1].Do("tap profileDisableBtn"));
            Assert.NotNull(Db("Blocked/" + N(1) + "/" + N(0), t => t != null));

            Chat(p[0], 0);
            var screen = Send(p[0], "beni duyuyor musun");
            Assert.Contains("beni duyuyor musun | (listenmessageme.png)", screen);
            p[0].Do("wait 1000");
            Assert.NotNull(_s.Get(N(0) + "/Messages/" + N(1)));
            Assert.Null(_s.Get(N(1) + "/Messages"));
            Assert.Empty(_s.Pushes(N(1)));
        }

        [Fact]
        public void BlockedSenderOnIOSSeesTheLock()
        {
            var p = Phones("iOS", null);
            Chat(p[1], 0);
            p[1].Do("tap userInfo");
            p[1].Do("tap profileDisableBtn");
            Db("Blocked/" + N(1) + "/" + N(0), t => t != null);
            var screen = Chat(p[0], 0);
            screen = Until(p[0], "This user blocked you");
            Assert.Contains("Button [sendBtn]: (send.png) (disabled)", screen);
            Assert.DoesNotContain("attachmentBtn", screen);
        }

        [Fact]
        public void TranslatorPageTranslatesListensAndHears()
        {
            var p = Phones(new string[] { null });
            p[0].Do("tap translate");
            p[0].Do("type translateInput merhaba");
            p[0].Do("pick target 2");
            Assert.Contains("Label [translateResult]: hello", p[0].Do("tap translateBtn"));
            Assert.Matches(@"log: playing http://\S+/translate_tts\?ie=UTF-8&q=hello&tl=en", p[0].Do("tap audioBtn"));
            Assert.Contains("alert:  - Lütfen dil seçiniz.", p[0].Do("tap speechBtn"));
            p[0].Do("answer Tamam");
            p[0].Do("pick source 1");
            Assert.Contains("waiting: activity android.speech.action.RECOGNIZE_SPEECH", p[0].Do("tap speechBtn"));
            Assert.Contains("CustomEditor [translateInput]: \"günaydın\"", p[0].Do("say günaydın"));
            Assert.Contains("Label [translateResult]: good morning", p[0].Do("tap translateBtn"));
            Assert.Matches(@"source\]: İngilizce of 9[\s\S]*target\]: Türkçe of 9", p[0].Do("tap switchBtn"));
        }

        [Fact]
        public void IOSChatSendsEveryKindDeletesAndTranslates()
        {
            var p = Phones("iOS", null);
            var screen = Chat(p[0], 0);
            Assert.Contains("== MessagesIOSView: Bora", screen);
            Assert.Contains("| merhaba |", Send(p[0], "merhaba"));
            p[0].Do("tap sendBtn");
            Until(p[0], "MessageListView]: 1 items");
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap cameraBtn");
            p[0].Do("file " + File("photo.png", Png));
            Until(p[0], "selectedAttachment]: Uri:");
            p[0].Do("tap sendBtn");
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap locationBtn");
            p[0].Do("tap sendBtn");
            p[0].Do("tap microphoneBtn");
            p[0].Do("tap microphoneBtn");
            Until(p[0], "fakeaudioblack.png");
            p[0].Do("tap sendBtn");
            Until(p[0], "MessageListView]: 4 items");
            Until(p[1], "Ali | 🎤 Ses");
            var chat = p[1].Do("item ChatListView 0");
            Assert.Contains("[0] merhaba", chat);
            Assert.Contains("_thumb.jpg", chat);
            Assert.Contains("[2] (fakelocation.png)", chat);
            Assert.Contains("[3] (fakeaudiowhite.png)", chat);

            p[0].Do("tap deleteBtn");
            Assert.Contains("MessageListView]: 3 items", p[0].Do("item MessageListView 2"));
            p[0].Do("tap deleteBtn");
            p[0].Do("tap translateBtn");
            p[0].Do("pick target 2");
            Assert.Contains("alert:  - hello [Dinle] [Kapat]", p[0].Do("item MessageListView 0"));
            p[0].Do("answer Kapat");
            Assert.Contains("action sheet: Actions [forward] [reply]", p[0].Do("item MessageListView 0"));
            Assert.Contains("msgInput]: \"Ali: merhaba", p[0].Do("answer reply"));
        }

        [Fact]
        public void SummaryPerAttachmentKindAndUnreadCleared()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            p[0].Do("tap attachmentBtn");
            p[0].Do("tap locationBtn");
            p[0].Do("tap sendBtn");
            Until(p[1], "Ali | 📍 Konum | ");
            p[0].Do("tap microphoneBtn");
            p[0].Do("tap microphoneBtn");
            Until(p[0], "fakeaudioblack.png");
            p[0].Do("tap sendBtn");
            var list = Until(p[1], "Ali | 🎤 Ses | ");
            Assert.Matches(@"Ali \| 🎤 Ses \| \d\d:\d\d \| 2", list);
            p[1].Do("item ChatListView 0");
            p[1].Do("back");
            Until(p[1], " | 2", false);
            Assert.Matches(@"Ali \| 🎤 Ses \| \d\d:\d\d\r?\n", p[1].Screen);
            var mine = Db(N(0) + "/Messages/" + N(1) + "/Conversions", t => t?.Count() == 2).Children().Select(x => x.First).ToList();
            Assert.All(mine, m => Assert.Equal(N(1), (string)m["Key"]));
            var theirs = Db(N(1) + "/Messages/" + N(0) + "/Conversions", t => t?.Count() == 2).Children().Select(x => x.First).ToList();
            Assert.All(theirs, m => Assert.Equal(N(0), (string)m["Key"]));
        }
    }
}
