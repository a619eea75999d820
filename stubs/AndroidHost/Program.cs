// Stand-in for the Android device: starts MainActivity, pumps the main thread, prints the screen and runs typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    static class Program
    {
        static readonly List<string> logged = new List<string>();
        static readonly BlockingCollection<string> commands = new BlockingCollection<string>();

        static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var data = Path.Combine(Path.GetTempPath(), "happymessenger-phone");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--platform") UiHost.Platform = args[++i];
            HostBridge.DataDir = data;
            Environment.SetEnvironmentVariable("HOME", HostBridge.DataDir);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", HostBridge.DataDir);
            UiHost.Logged += Add;
            HostBridge.Shown += Add;
            UiHost.AttachMainThread();
            try { HostBridge.Launch(new HappyMessenger.Droid.MainActivity()); }
            catch (Exception ex) { Add("error: " + (ex.InnerException ?? ex).Message); Console.Error.WriteLine(ex); }
            Settle(500, 10000);
            Print();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (true)
            {
                UiHost.RunPending();
                HostBridge.FireDueAlarms(false);
                if (commands.IsCompleted) return 0;
                if (!commands.TryTake(out var cmd, 20)) continue;
                if (cmd.Trim() == "quit") { Environment.Exit(0); }
                try { Run(cmd.Trim()); }
                catch (Exception ex) { Add("error: " + (ex is TargetInvocationException t ? t.InnerException : ex).Message); }
                Settle(400, 8000);
                Print();
            }
        }

        static void Add(string line) { lock (logged) logged.Add(line); }

        // Pumps the main thread until nothing has run for `quiet` ms (or `max` ms have passed).
        static void Settle(int quiet, int max)
        {
            var sw = Stopwatch.StartNew();
            long last = 0;
            while (sw.ElapsedMilliseconds < max)
            {
                if (UiHost.RunPending() + HostBridge.FireDueAlarms(false) > 0) last = sw.ElapsedMilliseconds;
                else if (sw.ElapsedMilliseconds - last >= quiet) return;
                UiHost.WaitForWork(20);
            }
        }

        static void Run(string cmd)
        {
            var sp = cmd.IndexOf(' ');
            var verb = sp < 0 ? cmd : cmd.Substring(0, sp);
            var rest = sp < 0 ? "" : cmd.Substring(sp + 1).Trim();
            var sp2 = rest.IndexOf(' ');
            var name = sp2 < 0 ? rest : rest.Substring(0, sp2);
            var arg = sp2 < 0 ? "" : rest.Substring(sp2 + 1);
            switch (verb)
            {
                case "": case "screen": break;
                case "tap": Tap(Find(name)); break;
                case "type": SetProp(Find(name), "Text", arg); break;
                case "pick": SetProp(Find(name), "SelectedIndex", int.Parse(arg)); break;
                case "toggle": var sw = (Switch)Find(name); sw.IsToggled = !sw.IsToggled; break;
                case "date":
                    var d = DateTime.ParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    var o = Find(name);
                    if (o is DatePicker dp) dp.Date = d; else SetProp(o, o.GetType().GetProperty("Date") != null ? "Date" : "SelectedDate", d);
                    break;
                case "time": ((TimePicker)Find(name)).Time = TimeSpan.ParseExact(arg, @"hh\:mm", CultureInfo.InvariantCulture); break;
                case "item": ((ListView)Find(name)).NotifyRowTapped(int.Parse(arg)); break;
                case "cell":
                    var ab = arg.Split(' ');
                    Tap(Tappables(((ListView)Find(name)).Cells[int.Parse(ab[0])]).ElementAt(int.Parse(ab[1])));
                    break;
                case "tab":
                    var tabbed = Pages().OfType<TabbedPage>().LastOrDefault() ?? throw new InvalidOperationException("no tabs on this screen");
                    tabbed.CurrentPage = tabbed.Children[int.Parse(name)];
                    break;
                case "back": Back(); break;
                case "answer": Answer(rest); break;
                case "file": if (!HostBridge.CompleteWithFile(Path.GetFullPath(rest))) Add("error: no activity is waiting for a file"); break;
                case "say": if (!HostBridge.CompleteWithSpeech(rest)) Add("error: no activity is waiting for speech"); break;
                case "push": if (!HostBridge.TapPush(int.Parse(rest))) Add("error: no push " + rest); break;
                case "alarm": Add(HostBridge.FireDueAlarms(true) + " alarm(s) fired"); break;
                case "wait":
                    var end = DateTime.UtcNow.AddMilliseconds(int.Parse(rest));
                    while (DateTime.UtcNow < end) { UiHost.RunPending(); HostBridge.FireDueAlarms(false); UiHost.WaitForWork(20); }
                    break;
                default: Add("error: unknown command " + verb); break;
            }
        }

        static void SetProp(object o, string prop, object value)
        {
            var p = o.GetType().GetProperty(prop) ?? throw new InvalidOperationException(o.GetType().Name + " has no " + prop);
            p.SetValue(o, value);
        }

        static void Tap(object o)
        {
            switch (o)
            {
                // A disabled button or toolbar item reports an error, where a real screen would
                // silently ignore the tap.
                case Button b: if (b.IsEnabled) b.SendClicked(); else Add("error: button is disabled"); break;
                case MenuItem m: if (m.IsEnabled) m.Activate(); else Add("error: toolbar item is disabled"); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case Entry e: e.SendCompleted(); break;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // Every tap recognizer fires on one tap, whatever number of taps it requires.
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    break;
                default: throw new InvalidOperationException(o.GetType().Name + " cannot be tapped");
            }
        }

        static void Back()
        {
            // At the root the app is not closed as Android would finish the activity; the host
            // only logs it.
            if (Application.Current.MainPage?.SendBackButtonPressed() != true) Add("back: the app would close");
        }

        static void Answer(string text)
        {
            var a = UiHost.Alerts.FirstOrDefault() ?? throw new InvalidOperationException("no alert is open");
            var b = a.Buttons.FirstOrDefault(x => string.Equals(x, text, StringComparison.CurrentCultureIgnoreCase))
                ?? throw new InvalidOperationException("the alert has no button \"" + text + "\"");
            a.Answer(b);
        }

        // The pages shown now, outermost first (main page, then navigation top, current tab...).
        static List<Page> Pages()
        {
            var list = new List<Page>();
            var app = Application.Current;
            for (var p = app?.MainPage; p != null;)
            {
                list.Add(p);
                p = p is NavigationPage n ? n.CurrentPage : p is TabbedPage t ? t.CurrentPage : null;
            }
            return list;
        }

        static object Find(string name)
        {
            foreach (var page in Enumerable.Reverse(Pages()))
            {
                if (NameScope.GetNameScope(page)?.FindByName(name) is object o) return o;
                for (var t = page.GetType(); t != typeof(Page); t = t.BaseType)
                    if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(page) is object f)
                        return f;
                var item = page.ToolbarItems.FirstOrDefault(i => i.Name == name || i.Text == name);
                if (item != null) return item;
            }
            throw new InvalidOperationException("nothing named " + name + " on this screen");
        }

        // Names of the elements of a page: x:Name from its name scope, else the field holding it.
        static Dictionary<object, string> Names(Page page)
        {
            var names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            for (var t = page.GetType(); t != typeof(Page) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(page) is Element e && !names.ContainsKey(e)) names[e] = f.Name;
            if (NameScope.GetNameScope(page) is NameScope s)
                foreach (var n in s.Names) names[n.Value] = n.Key;
            return names;
        }

        static void Print()
        {
            var sb = new StringBuilder();
            var pages = Pages();
            if (pages.Count == 0) sb.AppendLine("(no page)");
            var names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            foreach (var p in pages) foreach (var n in Names(p)) names[n.Key] = n.Value;
            foreach (var p in pages)
            {
                sb.AppendLine($"== {p.GetType().Name}: {p.Title}");
                if (p is NavigationPage np && np.Stack.Count > 1) sb.AppendLine("   back stack: " + string.Join(" > ", np.Stack.Select(s => s.GetType().Name)));
                if (p is TabbedPage tp)
                    sb.AppendLine("   tabs: " + string.Join(" | ", tp.Children.Select((c, i) => $"[{i}] {c.Title}{(c == tp.CurrentPage ? "*" : "")}")));
            }
            var toolbar = pages.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
                sb.AppendLine("toolbar: " + string.Join(", ", toolbar.Select(t => t.Text + (names.TryGetValue(t, out var n) ? $" [{n}]" : "") + (t.IsEnabled ? "" : " (disabled)"))));
            if (pages.LastOrDefault() is ContentPage cp && cp.Content != null) Tree(sb, cp.Content, names, 1);
            foreach (var a in UiHost.Alerts)
                sb.AppendLine((a.IsActionSheet ? "action sheet: " : "alert: ") + a.Title + (a.Message == null ? "" : " - " + a.Message)
                    + " " + string.Join(" ", a.Buttons.Select(b => "[" + b + "]")));
            if (HostBridge.Pending != null) sb.AppendLine("waiting: " + HostBridge.Pending);
            lock (logged) { foreach (var l in logged) sb.AppendLine("log: " + l.Replace("\n", " ")); logged.Clear(); }
            Console.Out.Write(sb.Append(">\n").ToString());
            Console.Out.Flush();
        }

        static void Tree(StringBuilder sb, Element e, Dictionary<object, string> names, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            names.TryGetValue(e, out var name);
            var text = Describe(e);
            bool show = text != null || name != null;
            if (show)
                sb.Append(' ', depth * 2).Append(e.GetType().Name).Append(name == null ? "" : " [" + name + "]")
                    .Append(text == null ? "" : ": " + text).Append(e is VisualElement v && !v.IsEnabled ? " (disabled)" : "").AppendLine();
            if (e is ListView lv)
            {
                if (lv.Header is Element h) Tree(sb, h, names, depth + 1);
                for (int i = 0; i < lv.Items.Count; i++)
                {
                    var texts = new List<string>();
                    if (lv.Cells[i] != null) Texts(lv.Cells[i], texts);
                    sb.Append(' ', depth * 2 + 2).Append($"[{i}] ").AppendLine(texts.Count > 0 ? string.Join(" | ", texts) : lv.Items[i]?.ToString());
                }
                return;
            }
            foreach (var c in e.LogicalChildren.ToList()) if (c != null) Tree(sb, c, names, show ? depth + 1 : depth);
        }

        static void Texts(Element e, List<string> texts)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            var t = e is Label || e is Button || e is Entry || e is Editor || e is Switch ? Describe(e)
                : e is Image i && (i.Source != null || Tappable(i)) ? "(" + Describe(e) + ")" : null;
            if (!string.IsNullOrEmpty(t)) texts.Add(t);
            foreach (var c in e.LogicalChildren.ToList()) if (c != null) Texts(c, texts);
        }

        static bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // Visible elements with a tap gesture in a subtree, in tree order.
        static IEnumerable<Element> Tappables(Element e)
        {
            if (e == null || e is VisualElement ve && !ve.IsVisible) return Enumerable.Empty<Element>();
            return (Tappable(e) ? new[] { e } : Enumerable.Empty<Element>()).Concat(e.LogicalChildren.ToList().SelectMany(Tappables));
        }

        static string Q(string s) => "\"" + s + "\"";

        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text;
                case Button b: return b.Text ?? (b.Image == null ? "" : "(" + b.Image.File + ")");
                case Entry en: return string.IsNullOrEmpty(en.Text) ? "(" + en.Placeholder + ")" : Q(en.Text);
                case Editor ed: return Q(ed.Text ?? "");
                case SearchBar s: return string.IsNullOrEmpty(s.Text) ? "(" + s.Placeholder + ")" : Q(s.Text);
                case Switch s: return s.IsToggled ? "on" : "off";
                case Slider s: return s.Value.ToString(CultureInfo.InvariantCulture) + "/" + s.Maximum.ToString(CultureInfo.InvariantCulture);
                case Picker p: return (p.SelectedIndex < 0 ? "(" + p.Title + ")" : p.Display(p.SelectedItem)) + $" of {(p.ItemsSource?.Count ?? p.Items.Count)}";
                case DatePicker d: return d.Date.ToString("yyyy-MM-dd");
                case TimePicker t: return t.Time.ToString(@"hh\:mm");
                case Image i: return i.Source?.ToString().Replace("File: ", "");
                case ListView lv: return lv.Items.Count + " items";
                case View v when v.GetType().Namespace != "Xamarin.Forms"
                                 && v.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object): return v.ToString();
                default: return null;
            }
        }
    }
}
