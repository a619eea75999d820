using System;
using System.IO;
using System.Linq;
using System.Threading;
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
            /// <summary>
            /// Interlocked.Increment gives each call a new value even when phones are made in
            /// parallel; D7 pads it to seven digits, so the first call returns 905550000001.
            /// </summary>
            public string Number() => "90555" + Interlocked.Increment(ref _next).ToString("D7");
            public void Dispose() => Stand.Dispose();
        }

        static readonly string[] Names = { "Ali", "Bora", "Cem" };
        readonly Server _server;
        readonly ServerStandIn _s;
        /// <summary>
        /// Starts empty so Dispose also works for a test that never makes phones.
        /// </summary>
        Phone[] _phones = new Phone[0];
        string[] _numbers;

        public MessagesTests(Server server)
        {
            _server = server;
            _s = server.Stand;
        }

        public void Dispose()
        {
            // Runs after each test; the server stays up for the next one.
            foreach (var p in _phones) p.Dispose();
        }

        // Signed-in phones named Ali, Bora, Cem, each with the others in its address book (platform null = Android).
        Phone[] Phones(params string[] platforms)
        {
            _numbers = platforms.Select(p => _server.Number()).ToArray();
            _phones = Ui.Phones(_s, Names.Take(platforms.Length).ToArray(), _numbers, platforms);
            // Ui.Phones leaves each phone on the contacts tab; tests begin on the chats tab.
            foreach (var p in _phones) p.Do("tab 0");
            return _phones;
        }

        string N(int i) => _numbers[i];

        // Opens the chat with the contact at that index of the KİŞİLER tab.
        static string Chat(Phone p, int contact)
        {
            // Contacts are listed in sign-in order without the phone itself, so index 0 is phone 1
            // for phone 0 and phone 0 for the others.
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
            // The GUID prefix keeps files from separate calls apart while keeping the given name's
            // extension.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        // A photo from the camera, then (on Android) a gallery photo and a video, a voice note and the location.
        static void SendEveryKind(Phone p, bool gallery)
        {
            p.Do("tap attachmentBtn");
            p.Do("tap cameraBtn");
            // The camera pick waits for the camera request; the send waits until the thumbnail
            // path shows.
            Ui.Until(p, "waiting: activity android.media.action.STILL_IMAGE_CAMERA");
            p.Do("file " + File("photo.png", Png));
            Ui.Until(p, "_thumb.jpg");
            p.Do("tap sendBtn");
            // The gallery picture and video are sent only when asked; the iOS test passes false.
            if (gallery)
            {
                p.Do("tap attachmentBtn");
                p.Do("tap imageBtn");
                p.Do("file " + File("gallery.png", Png));
                Ui.Until(p, "selectedAttachment]: Uri:");
                p.Do("tap sendBtn");
                p.Do("tap attachmentBtn");
                p.Do("tap imageBtn");
                // The pick is a .mp4 file; the chat shows it with the video placeholder image.
                p.Do("file " + File("clip.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 }));
                Ui.Until(p, "selectedAttachment]: fakevideo.png");
                p.Do("tap sendBtn");
            }
            // Two microphone taps produce a voice note, shown by the black audio placeholder.
            p.Do("tap microphoneBtn");
            p.Do("tap microphoneBtn");
            Ui.Until(p, "selectedAttachment]: fakeaudioblack.png");
            p.Do("tap sendBtn");
            p.Do("tap attachmentBtn");
            p.Do("tap locationBtn");
            Ui.Until(p, "selectedAttachment]: fakelocation.png");
            p.Do("tap sendBtn");
        }

        /// <summary>
        /// The same image bytes serve both the camera and the gallery picks.
        /// </summary>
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
            // Waits until the owner's chat list shows the newest message followed by its time
            // cell.
            var list = Ui.Until(p[0], "Cem ikinci | ");
            Assert.Contains("Bora | Bora yazdı", list);
            // Newest chat first: row 0 has two unread messages, row 1 has one. Each row shows
            // name, last text, time and unread count.
            Assert.Matches(@"\[0\] .*Cem \| Cem ikinci \| \d\d:\d\d \| 2", list);
            Assert.Matches(@"\[1\] .*Bora \| Bora yazdı \| \d\d:\d\d \| 1", list);

            // Delete mode, then selecting row 0 brings the confirmation.
            p[0].Do("tap delete");
            p[0].Do("item ChatListView 0");
            Assert.Contains("Seçtiğiniz mesajlar silinecek", p[0].Screen);
            list = p[0].Do("answer Evet");
            Ui.Until(p[0], "Cem ikinci", false);
            Assert.Contains("Bora yazdı", list);
            // Deleting the chat removes the owner's server node for that conversation only; the
            // other conversation remains.
            Assert.Null(Ui.Db(_s, N(0) + "/Messages/" + N(2), t => t == null));
            Assert.NotNull(_s.Get(N(0) + "/Messages/" + N(1)));
        }

        [Fact]
        public void TextArrivesWithStatusSentDeliveredRead_ItsPushOpensTheChat()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            var screen = Send(p[0], "Merhaba Bora");
            // Right after sending, the tick may already have moved from sent to delivered.
            Assert.Matches(@"\[0\] Merhaba Bora \| \(listenmessageme.png\) \| \d\d:\d\d \| \((sent|delivered).png\)", screen);
            Ui.Until(p[0], "(delivered.png)");

            screen = Ui.TapPush(p[1], "Ali: Merhaba Bora");
            Assert.Contains("== MessagesView: Ali", screen);
            Assert.Contains("[0] Merhaba Bora | (listenmessageop.png)", Ui.Until(p[1], "[0] Merhaba Bora"));
            // The receiver opening the chat turns the sender's tick to read.
            Ui.Until(p[0], "(read.png)");
            // Polls until the first stored message's Status is 2, then asserts it.
            var stored = Ui.Db(_s, N(0) + "/Messages/" + N(1) + "/Conversions", t => t?.First?.First?["Status"]?.ToObject<int>() == 2);
            Assert.Equal(2, (int)stored.First.First["Status"]);

            // An empty send is refused and adds nothing, so the list keeps one item.
            screen = p[0].Do("tap sendBtn");
            Assert.Contains("alert: Error - Please provide message.", screen);
            p[0].Do("answer OK");
            Ui.Until(p[0], "MessageListView]: 1 items");

            // Offline, a message that could not be sent is not shown as delivered.
            p[0].Restart($"http://127.0.0.1:{ServerStandIn.FreePort()}/");
            // After restarting against the unreachable port, the new message is row 1 and keeps
            // the sent tick.
            Chat(p[0], 0);
            Send(p[0], "Gitmeyen mesaj");
            Assert.Matches(@"\[1\] Gitmeyen mesaj \| .*\(sent.png\)", p[0].Do("wait 1000"));
        }

        [Fact]
        public void PhotoVideoVoiceAndLocationArriveAndOpen()
        {
            var p = Phones(null, null);
            Chat(p[0], 0);
            SendEveryKind(p[0], true);
            // On Android five sends give rows 0 to 4: camera photo, gallery photo, video, voice
            // and location.
            Ui.Until(p[0], "[4] (fakelocation.png)");

            Ui.Until(p[1], "Ali | 📍 Konum");
            var chat = p[1].Do("item ChatListView 0");
            // Images arrive as storage URLs, and the list shows the thumbnail.
            Assert.Matches(@"\[0\] \(Uri: http://127.0.0.1:\d+/v0/b/happymessenger/o/Attachments%2F[0-9a-f-]+_thumb.jpg\?alt=media\)", chat);
            Assert.Contains("[2] (fakevideo.png)", chat);
            Assert.Contains("[3] (fakeaudiowhite.png)", chat);
            // Row 0, column 0 opens the viewer with the full-size image.
            var viewer = p[1].Do("cell MessageListView 0 0");
            Assert.Matches(@"AttachmentViewerView[\s\S]*ZoomableImage \[image\]: Uri: http://\S+Attachments%2F[0-9a-f-]+\.jpg\?alt=media", viewer);
            p[1].Do("back");
            Assert.Matches(@"AttachmentVideoViewer[\s\S]*log: playing http://\S+Attachments%2F[0-9a-f-]+\.mp4\?alt=media", p[1].Do("cell MessageListView 2 0"));
            p[1].Do("back");
            // The voice note also plays as a .mp4 from storage.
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
            Ui.Until(p[0], "(delivered.png)");
            // The server key of the message with that text, so the check below can target that
            // exact node.
            var id = Ui.Db(_s, N(0) + "/Messages/" + N(1) + "/Conversions", t => t?.Count() == 2).Children<Newtonsoft.Json.Linq.JProperty>().First(x => (string)x.Value["Message"] == "Merhaba").Name;

            p[0].Do("tap deleteBtn");
            Assert.Contains("Silmek istediğiniz mesajın üstüne dokunun", p[0].Screen);
            // In delete mode, tapping row 0 removes it from both the screen and the server.
            var screen = p[0].Do("item MessageListView 0");
            Assert.DoesNotContain("Merhaba |", screen);
            Assert.Null(Ui.Db(_s, N(0) + "/Messages/" + N(1) + "/Conversions/" + id, t => t == null));
            // A second tap leaves delete mode.
            p[0].Do("tap deleteBtn");

            p[0].Do("tap translateBtn");
            // Target index 2 gives English, as the tl=en in the speech URL below shows.
            p[0].Do("pick target 2");
            screen = p[0].Do("item MessageListView 0");
            // After the deletion, row 0 is the second message, shown translated in an alert with
            // listen and close buttons.
            Assert.Contains("alert:  - how are you [Dinle] [Kapat]", screen);
            Assert.Matches(@"log: playing http://127.0.0.1:\d+/translate_tts\?ie=UTF-8&q=how\+are\+you&tl=en", p[0].Do("answer Dinle"));
            // Tapping the message cell plays the original text, percent-encoded in the speech URL.
            Assert.Matches(@"log: playing http://\S+/translate_tts\?ie=UTF-8&q=nas%C4%B1ls%C4%B1n&tl=en", p[0].Do("cell MessageListView 0 0"));

            // With send-translated on, the receiver gets the translated text.
            p[0].Do("toggle isSendTranslateSwitch");
            Send(p[0], "günaydın");
            Ui.Until(p[1], "Ali | good morning");
        }

        [Fact]
        public void ForwardFromPlayerMultiMessageAndSearch()
        {
            var p = Phones(null, null, null);
            Chat(p[0], 0);
            p[0].Do("tap microphoneBtn");
            p[0].Do("tap microphoneBtn");
            Ui.Until(p[0], "fakeaudioblack.png");
            p[0].Do("tap sendBtn");
            // Waits until the server holds the receiver's copy before reading the receiver's list.
            Assert.NotNull(Ui.Db(_s, N(1) + "/Messages/" + N(0), t => t != null));
            Ui.Until(p[1], "Ali | 🎤 Ses");
            p[1].Do("item ChatListView 0");
            p[1].Do("cell MessageListView 0 0");
            p[1].Do("tap forwardVideoBtn");
            Assert.Contains("ForwardView: İlet", p[1].Screen);
            // Row 1 of the second phone's forward list is the third phone.
            p[1].Do("item ContactsListView 1");
            Assert.Contains("alert:  - Mesajlar Gönderildi", p[1].Do("tap sendBtn"));
            p[1].Do("answer Tamam");
            p[1].Do("back");
            p[1].Do("back");
            Ui.Until(p[2], "Bora | 🎤 Ses");
            // The forwarded copy keeps the audio flag and the storage link to the .mp4.
            var forwarded = Ui.Db(_s, N(2) + "/Messages/" + N(1) + "/Conversions", t => t != null).First.First;
            Assert.True((bool)forwarded["IsAudio"]);
            Assert.EndsWith(".mp4?alt=media", (string)forwarded["AudioFile"]);

            p[0].Do("back");
            p[0].Do("tab 0");
            // A multi-message goes to both contacts at once.
            p[0].Do("tap multimessage");
            p[0].Do("type multiMessageInput Toplantı üçte");
            p[0].Do("item ContactsListView 0");
            p[0].Do("item ContactsListView 1");
            Assert.Contains("Mesajlar Gönderildi", p[0].Do("tap sendBtn"));
            p[0].Do("answer Tamam");
            Ui.Until(p[1], "Ali | Toplantı üçte");
            Ui.Until(p[2], "Ali | Toplantı üçte");

            Chat(p[0], 0);
            // A message to only one contact gives search a text that matches one chat; clearing
            // the search shows both chats again.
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
        public void BlockedSenderReachesNobody()
        {
            var p = Phones(null, null);
            Chat(p[1], 0);
            p[1].Do("tap userInfo");
            // Blocking switches the button to its unblock label and writes a node under Blocked
            // keyed by blocker, then blocked number.
            Assert.Contains("Button [profileDisableBtn]: Engellemeyi Kaldır", p[1].Do("tap profileDisableBtn"));
            Assert.NotNull(Ui.Db(_s, "Blocked/" + N(1) + "/" + N(0), t => t != null));

            Chat(p[0], 0);
            var screen = Send(p[0], "beni duyuyor musun");
            // The Android sender still sees its message in its own chat.
            Assert.Contains("beni duyuyor musun | (listenmessageme.png)", screen);
            p[0].Do("wait 1000");
            // The sender's copy is stored, but the blocker gets no Messages node and no push.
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
            Ui.Db(_s, "Blocked/" + N(1) + "/" + N(0), t => t != null);
            var screen = Chat(p[0], 0);
            // On iOS the sender sees the block notice, a disabled send button and no attachment
            // button.
            screen = Ui.Until(p[0], "This user blocked you");
            Assert.Contains("Button [sendBtn]: (send.png) (disabled)", screen);
            Assert.DoesNotContain("attachmentBtn", screen);
        }

        [Fact]
        public void TranslatorPageTranslatesListensAndHears()
        {
            // One phone only; Ui.Phones then waits for the contacts heading instead of another
            // contact's row.
            var p = Phones(new string[] { null });
            p[0].Do("tap translate");
            p[0].Do("type translateInput merhaba");
            p[0].Do("pick target 2");
            Assert.Contains("Label [translateResult]: hello", p[0].Do("tap translateBtn"));
            Assert.Matches(@"log: playing http://\S+/translate_tts\?ie=UTF-8&q=hello&tl=en", p[0].Do("tap audioBtn"));
            // Speech input asks for a source language before one is picked.
            Assert.Contains("alert:  - Lütfen dil seçiniz.", p[0].Do("tap speechBtn"));
            p[0].Do("answer Tamam");
            p[0].Do("pick source 1");
            // Once a source is picked, speech recognition is requested, and say supplies the
            // recognized text.
            Assert.Contains("waiting: activity android.speech.action.RECOGNIZE_SPEECH", p[0].Do("tap speechBtn"));
            Assert.Contains("CustomEditor [translateInput]: \"günaydın\"", p[0].Do("say günaydın"));
            Assert.Contains("Label [translateResult]: good morning", p[0].Do("tap translateBtn"));
            // The switch button swaps the source and target pickers.
            Assert.Matches(@"source\]: İngilizce of 9[\s\S]*target\]: Türkçe of 9", p[0].Do("tap switchBtn"));
        }

        [Fact]
        public void IOSChatSendsEveryKindDeletesAndTranslates()
        {
            var p = Phones("iOS", null);
            var screen = Chat(p[0], 0);
            Assert.Contains("== MessagesIOSView: Bora", screen);
            // After two sends and an empty send the list holds one item, so only the second text
            // is kept.
            Send(p[0], "sen salak mısın");
            Assert.Contains("| merhaba |", Send(p[0], "merhaba"));
            p[0].Do("tap sendBtn");
            Ui.Until(p[0], "MessageListView]: 1 items");
            // Without the gallery step there are four items: the text, the photo, the voice note
            // and the location.
            SendEveryKind(p[0], false);
            Ui.Until(p[0], "MessageListView]: 4 items");
            Ui.Until(p[1], "Ali | 📍 Konum");
            var chat = p[1].Do("item ChatListView 0");
            Assert.Contains("[0] merhaba", chat);
            Assert.Contains("_thumb.jpg", chat);
            Assert.Contains("[2] (fakeaudiowhite.png)", chat);
            Assert.Contains("[3] (fakelocation.png)", chat);

            p[0].Do("tap deleteBtn");
            // Deleting row 2, the voice note, leaves three items.
            Assert.Contains("MessageListView]: 3 items", p[0].Do("item MessageListView 2"));
            p[0].Do("tap deleteBtn");
            p[0].Do("tap translateBtn");
            p[0].Do("pick target 2");
            Assert.Contains("alert:  - hello [Dinle] [Kapat]", p[0].Do("item MessageListView 0"));
            p[0].Do("answer Kapat");
            // Outside translate mode, tapping a message offers forward and reply; reply fills the
            // input with the sender and the text.
            Assert.Contains("action sheet: Actions [forward] [reply]", p[0].Do("item MessageListView 0"));
            Assert.Contains("msgInput]: \"Ali: merhaba", p[0].Do("answer reply"));
        }

    }
}
