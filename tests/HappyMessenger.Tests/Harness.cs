using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HappyMessenger.Tests
{
    // Runs the server stand-in and the phones (device hosts) as processes, the way a user starts them.
    public sealed class ServerStandIn : IDisposable
    {
        /// <summary>
        /// The server and device-host dlls are started by path from the test output folder.
        /// </summary>
        static readonly string Bin = AppContext.BaseDirectory;
        readonly Process _process;
        readonly StringBuilder _output = new StringBuilder();
        public readonly string Url;
        public readonly HttpClient Http = new HttpClient();

        // port 0: a free one.
        public ServerStandIn(int port = 0)
        {
            // Port 0 picks a free loopback port. The URL keeps its trailing slash so paths can be
            // appended to it directly.
            Url = $"http://127.0.0.1:{(port == 0 ? FreePort() : port)}/";
            // --urls gets the address without the trailing slash. Output is collected under a lock
            // because the redirect callbacks run on other threads while the tests read Output.
            _process = Start("HappyMessenger.Server.dll", "--urls " + Url.TrimEnd('/'), null, line => { lock (_output) _output.AppendLine(line); });
            // Polls the database root until the server answers: up to 150 failed tries 100 ms
            // apart (about 15 s). The 151st failure is not caught and leaves the constructor.
            for (int i = 0; ; i++)
            {
                try { Http.GetStringAsync(Url + "db/.json").Wait(); break; }
                catch when (i < 150) { Thread.Sleep(100); }
            }
        }

        // A loopback port that nothing listens on: a phone pointed there is offline.
        public static int FreePort()
        {
            // Stopping the listener releases the port again, and nothing reserves it afterwards.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// When server is not null, the child gets it as HAPPYMESSENGER_SERVER. Standard output and
        /// error feed the same callback from separate readers, so lines from the two streams may
        /// interleave in any order.
        /// </summary>
        internal static Process Start(string dll, string args, string server, Action<string> onLine)
        {
            // The dll path is quoted so that a base folder containing spaces stays one argument.
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(Bin, dll)}\" {args}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8,
            };
            if (server != null) info.Environment["HAPPYMESSENGER_SERVER"] = server;
            var process = new Process { StartInfo = info };
            // A null Data marks the end of a stream and is not passed on.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) onLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) onLine(e.Data); };
            // BeginOutputReadLine and BeginErrorReadLine are only valid after Start. Without them
            // the callbacks never fire.
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public string Output { get { lock (_output) return _output.ToString(); } }

        // The database node at path ("Profile/905551112233"), null when it is empty.
        public JToken Get(string path)
        {
            // Example: Get("Tasks/abc") requests db/Tasks/abc.json. A JSON null, which is how an
            // absent node comes back, becomes C# null.
            var token = JToken.Parse(Http.GetStringAsync(Url + "db/" + path + ".json").Result);
            return token.Type == JTokenType.Null ? null : token;
        }

        // The notifications sent to a topic.
        public JArray Pushes(string topic) => JArray.Parse(Http.GetStringAsync(Url + "fcm/topics/" + topic).Result);

        // The last SMS code the server sent to a phone ending in these digits, as the user reads it.
        public string SmsCode(string phone)
        {
            for (int i = 0; i < 100; i++)
            {
                // Leading zeros of phone are dropped, and any digits and an optional plus may come
                // before the rest. So "05551234567" matches "SMS to +905551234567: 123456". The
                // last match wins, so a resent code replaces an earlier one. Polls 100 times, 100
                // ms apart.
                var matches = Regex.Matches(Output, @"SMS to \+?\d*" + Regex.Escape(phone.TrimStart('0')) + @": (\d+)");
                if (matches.Count > 0) return matches[matches.Count - 1].Groups[1].Value;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no SMS to " + phone + "\n" + Output);
        }

        public Phone Phone(string contacts = null, string platform = null) => new Phone(this, contacts, platform);

        public void Dispose()
        {
            // Kill(true) ends the whole process tree. An error, for example when the process has
            // already exited, is ignored.
            try { _process.Kill(true); } catch { }
            Http.Dispose();
        }
    }

    public sealed class Phone : IDisposable
    {
        readonly ServerStandIn _server;
        Process _process;
        readonly BlockingLines _lines = new BlockingLines();
        /// <summary>
        /// A fresh folder per phone, so phones started in parallel never share data.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "hm-phone-" + Guid.NewGuid().ToString("N"));
        public string Screen { get; private set; }
        public string Log => _lines.All;

        // contacts: the phone's address book, one "Name;Phone" a line.
        public Phone(ServerStandIn server, string contacts = null, string platform = null)
        {
            _server = server;
            Directory.CreateDirectory(DataDir);
            if (contacts != null) File.WriteAllText(Path.Combine(DataDir, "contacts.txt"), contacts);
            _platform = platform;
            Launch();
        }

        readonly string _platform;
        string _serverUrl;

        void Launch()
        {
            _process = ServerStandIn.Start("AndroidHost.dll", $"--data \"{DataDir}\"" + (_platform == null ? "" : " --platform " + _platform), _serverUrl ?? _server.Url, _lines.Add);
            Screen = _lines.ReadScreen();
        }

        // Closes the app and starts it again on the same phone (the same data folder), talking to `server` (null: its own).
        public string Restart(string server = null)
        {
            _serverUrl = server;
            // The old process must have ended before a new one starts on the same data folder.
            _process.Kill(true);
            _process.WaitForExit();
            Launch();
            return Screen;
        }

        // Types one command on the device and returns the screen it prints.
        public string Do(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            // Every command yields exactly one screen. Reading one screen per command keeps
            // commands and screens in step.
            return Screen = _lines.ReadScreen();
        }

        // A new user's way in: terms, login, the SMS code the server sent, verification.
        public string SignIn(string phone, string name)
        {
            Do("tap acceptBtn");
            Do("type phoneTxt " + phone);
            Do("type displayNameTxt " + name);
            Do("tap loginBtn");
            Do("type codeinput " + _server.SmsCode(phone));
            return Do("tap validateBtn");
        }

        public void Dispose()
        {
            try { _process.Kill(true); _process.WaitForExit(5000); } catch { }
            try { Directory.Delete(DataDir, true); } catch { }
        }

        /// <summary>
        /// Device lines read as screens, where a screen is the lines before a "&gt;" prompt line.
        /// Add runs on the output callbacks and ReadScreen on the test thread.
        /// </summary>
        sealed class BlockingLines
        {
            readonly System.Collections.Concurrent.BlockingCollection<string> _queue = new System.Collections.Concurrent.BlockingCollection<string>();
            readonly StringBuilder _all = new StringBuilder();
            public void Add(string line) => _queue.Add(line);
            public string All => _all.ToString();

            public string ReadScreen()
            {
                var screen = new StringBuilder();
                // The 60 s limit applies to each next line, not to the whole screen. _all keeps
                // every line, prompts included, for Log.
                while (_queue.TryTake(out var line, TimeSpan.FromSeconds(60)))
                {
                    _all.AppendLine(line);
                    if (line == ">") return screen.ToString();
                    screen.AppendLine(line);
                }
                throw new TimeoutException("the device printed no screen:\n" + _all);
            }
        }
    }

    static class Ui
    {
        // Phones signed in one after the other (the contacts list them in that order), each with the others in its address book
        // and its contacts synced.
        public static Phone[] Phones(ServerStandIn server, string[] names, string[] numbers, string[] platforms = null)
        {
            // Phones start in parallel. Phone i's address book lists every name;number line except
            // its own, so with A, B and C phone 1 gets "A;n0\nC;n2".
            var phones = new Phone[names.Length];
            Parallel.For(0, names.Length, i =>
                phones[i] = server.Phone(string.Join("\n", names.Select((n, j) => n + ";" + numbers[j]).Where((l, j) => j != i)), platforms?[i]));
            for (int i = 0; i < names.Length; i++) phones[i].SignIn(numbers[i], names[i]);
            Parallel.For(0, names.Length, i =>
            {
                phones[i].Do("tab 1");
                phones[i].Do("tap refresh");
                // The first phone waits for names[1] to be listed and every other phone for
                // names[0]. A lone phone only waits for the KİŞİLER heading.
                Until(phones[i], names.Length == 1 ? "KİŞİLER" : "| " + names[i == 0 ? 1 : 0] + " |");
            });
            return phones;
        }

        public static string Until(Phone p, string text, bool present = true)
        {
            // Up to 60 device waits of 200 ms (about 12 s) before the assert. With present false
            // it waits for the text to go away.
            for (int i = 0; i < 60 && p.Screen.Contains(text) != present; i++) p.Do("wait 200");
            Assert.True(p.Screen.Contains(text) == present, (present ? "missing " : "still there ") + text + "\n" + p.Screen);
            return p.Screen;
        }

        // Back to MainView on the given tab (open alerts answered with their first button).
        public static void Home(Phone p, int tab)
        {
            Match m;
            // Answers at most 5 alerts with the first bracketed button, then presses back at most
            // 8 times while a back stack is shown.
            for (int i = 0; i < 5 && (m = Regex.Match(p.Screen, @"^alert: .*?\[([^\]]+)\]", RegexOptions.Multiline)).Success; i++) p.Do("answer " + m.Groups[1].Value);
            for (int i = 0; i < 8 && p.Screen.Contains("back stack:"); i++) p.Do("back");
            p.Do("tab " + tab);
        }

        // Index of the list row that shows this text.
        public static int Row(Phone p, string text)
        {
            // The row index is the bracketed number on an indented line that also holds the text.
            // Until first waits for the text to appear.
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
            // A 300×200 JPEG at quality 80, written inside the data folder so that Dispose removes
            // it.
            using (var bitmap = new SKBitmap(300, 200))
            {
                bitmap.Erase(SKColors.Orange);
                File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            }
            return path;
        }

        // Taps the push whose text it shows, once it has arrived.
        public static string TapPush(Phone p, string text)
        {
            Match m = null;
            // Searches the whole log, not just the current screen, because the push line may have
            // come with an earlier screen. The first matching push wins. Up to 50 waits of 200 ms.
            for (int i = 0; i < 50 && !(m = Regex.Match(p.Log, @"log: push (\d+): .*" + Regex.Escape(text))).Success; i++) p.Do("wait 200");
            Assert.True(m.Success, "no push " + text + "\n" + p.Screen);
            return p.Do("push " + m.Groups[1].Value);
        }

        public static JToken Db(ServerStandIn s, string path, Func<JToken, bool> ready)
        {
            var token = s.Get(path);
            // Returns the last token read even if ready never holds (after 50 retries of 200 ms),
            // so callers must assert on it.
            for (int i = 0; i < 50 && !ready(token); i++) { Thread.Sleep(200); token = s.Get(path); }
            return token;
        }
    }
}
