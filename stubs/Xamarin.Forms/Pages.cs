// Stand-in for Xamarin.Forms: application, pages, navigation, alerts, Device, DependencyService and the main-thread queue.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using BP = Xamarin.Forms.BindableProperty;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        public static Application Current { get; set; }
        public Application() { Current = this; }

        Page mainPage;

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                if (mainPage != null) { mainPage.SendDisappearing(); mainPage.Parent = null; }
                mainPage = value;
                if (value == null) return;
                value.Parent = this;
                value.SendAppearing();
            }
        }

        ResourceDictionary resources;
        public ResourceDictionary Resources { get => resources ??= new ResourceDictionary(); set => resources = value; }
        internal ResourceDictionary ResourcesOrNull => resources;
        internal override IEnumerable<Element> LogicalChildren => mainPage == null ? Enumerable.Empty<Element>() : new Element[] { mainPage };
    }

    public class Page : VisualElement
    {
        public static readonly BP TitleProperty = BP.Of<Page>("Title", typeof(string));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public FileImageSource Icon { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected override void OnBindingContextChanged()
        {
            foreach (var t in ToolbarItems) t.SetInheritedBindingContext(BindingContext);
            base.OnBindingContextChanged();
        }

        bool appeared;
        internal bool HasAppeared => appeared;
        internal virtual Page ShownChild => null;

        internal void SendAppearing()
        {
            if (appeared) return;
            appeared = true;
            UiHost.Show(this);
            OnAppearing();
            ShownChild?.SendAppearing();
        }

        internal void SendDisappearing()
        {
            if (!appeared) return;
            appeared = false;
            ShownChild?.SendDisappearing();
            OnDisappearing();
        }

        /// <summary>
        /// In this stub an alert shows no dialog: it waits in UiHost.Alerts until something calls
        /// Alert.Answer, unlike Xamarin.Forms, which shows a platform dialog that the user
        /// dismisses.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
            => UiHost.Ask(title, message, false, new[] { cancel });

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await UiHost.Ask(title, message, false, new[] { accept, cancel }) == accept;

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => UiHost.Ask(title, null, true, new[] { destruction }.Concat(buttons ?? new string[0]).Append(cancel).Where(b => b != null).ToArray());
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BP ContentProperty = BP.Of<ContentPage>("Content", typeof(View), changed: (o, a, b) => Layout.Adopt(o, a, b));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page where T : Page
    {
        T current;
        readonly ElementCollection<T> children;

        protected MultiPage()
        {
            children = new ElementCollection<T>(this);
            children.CollectionChanged += (s, e) =>
            {
                if (current == null || !children.Contains(current)) CurrentPage = children.FirstOrDefault();
            };
        }

        public IList<T> Children => children;

        public T CurrentPage
        {
            get => current;
            set
            {
                if (current == value) return;
                current?.SendDisappearing();
                current = value;
                OnPropertyChanged();
                if (HasAppeared) value?.SendAppearing();
            }
        }

        internal override Page ShownChild => current;
        internal override IEnumerable<Element> LogicalChildren => children;

        protected override bool OnBackButtonPressed() => current?.SendBackButtonPressed() == true || base.OnBackButtonPressed();
    }

    public class TabbedPage : MultiPage<Page>
    {
        /// <summary>
        /// In this stub both bar colours are plain properties, unlike Xamarin.Forms, where they are
        /// bindable properties, so bindings and styles cannot set them here.
        /// </summary>
        public Color BarBackgroundColor { get; set; } = Color.Default;
        public Color BarTextColor { get; set; } = Color.Default;
    }

    public class NavigationPage : Page
    {
        public static readonly BP BackButtonTitleProperty = BP.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage));
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage(Page root) { Stack.Add(root); root.Parent = this; }

        public Page CurrentPage => Stack.LastOrDefault();
        internal override Page ShownChild => CurrentPage;
        internal override IEnumerable<Element> LogicalChildren => Stack;

        internal Task Push(Page page)
        {
            if (HasAppeared) CurrentPage?.SendDisappearing();
            Stack.Add(page);
            page.Parent = this;
            if (HasAppeared) page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (Stack.Count < 2) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            page.SendDisappearing();
            Stack.Remove(page);
            page.Parent = null;
            if (HasAppeared) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        internal void Remove(Page page)
        {
            if (page == CurrentPage) { Pop(); return; }
            if (Stack.Remove(page)) page.Parent = null;
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (Stack.Count > 1) { Pop(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        void RemovePage(Page page);
    }

    // Navigation of an element: the nearest NavigationPage above it.
    sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        internal NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav()
        {
            for (var e = owner; e != null; e = e.Parent)
                if (e is NavigationPage n) return n;
            throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public Task PushAsync(Page page) => Nav().Push(page);
        public void RemovePage(Page page) => Nav().Remove(page);
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        T ios, android, winPhone;
        bool hasIos, hasAndroid, hasWinPhone;
        public IList<On> Platforms { get; } = new List<On>();
        public T iOS { get => ios; set { ios = value; hasIos = true; } }
        public T Android { get => android; set { android = value; hasAndroid = true; } }
        public T WinPhone { get => winPhone; set { winPhone = value; hasWinPhone = true; } }
        public T Default { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            var p = Device.RuntimePlatform;
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(p)) return (T)ValueConverter.To(on.Value, typeof(T));
            if (p == Device.iOS && onPlatform.hasIos) return onPlatform.ios;
            if (p == Device.Android && onPlatform.hasAndroid) return onPlatform.android;
            if (p == "WinPhone" && onPlatform.hasWinPhone) return onPlatform.winPhone;
            return onPlatform.Default;
        }
    }

    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// In this stub the platform comes from the settable UiHost.Platform, which defaults to
        /// Android, unlike Xamarin.Forms, where the running platform sets it.
        /// </summary>
        public static string RuntimePlatform => UiHost.Platform;
        /// <summary>
        /// In this stub the action only joins UiHost's queue and runs when the host calls
        /// UiHost.RunPending, unlike Xamarin.Forms, where the platform's UI loop runs it.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => UiHost.Post(action);
        /// <summary>
        /// In this stub the URI is only logged through UiHost.Log, unlike Xamarin.Forms, which asks
        /// the platform to open it.
        /// </summary>
        public static void OpenUri(Uri uri) => UiHost.Log("OpenUri: " + uri);

        /// <summary>
        /// In this stub the sizes are fixed numbers and targetElementType is ignored, unlike
        /// Xamarin.Forms, which asks the platform. For example, Micro gives 12 on iOS and 10
        /// elsewhere.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            bool ios = RuntimePlatform == iOS;
            switch (size)
            {
                case NamedSize.Micro: return ios ? 12 : 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return ios ? 17 : 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }

    // Finds implementations registered with [assembly: Dependency(typeof(X))] in the loaded assemblies.
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                if (instances.TryGetValue(typeof(T), out var o)) return (T)o;
                var impl = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                    .Select(d => d.Implementor).FirstOrDefault(typeof(T).IsAssignableFrom);
                if (impl == null) return null;
                var t = (T)Activator.CreateInstance(impl, true);
                instances[typeof(T)] = t;
                return t;
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    // A pending DisplayAlert / DisplayActionSheet; the host answers it with one of its buttons.
    public sealed class Alert
    {
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>();
        internal Alert(string title, string message, bool actionSheet, string[] buttons)
        {
            Title = title; Message = message; IsActionSheet = actionSheet; Buttons = buttons;
        }
        public string Title { get; }
        public string Message { get; }
        public bool IsActionSheet { get; }
        public IReadOnlyList<string> Buttons { get; }
        internal Task<string> Result => answer.Task;

        public void Answer(string button)
        {
            lock (UiHost.alerts) UiHost.alerts.Remove(this);
            answer.TrySetResult(button);
        }
    }

    // Stand-in-only: the main-thread queue that the device host pumps, alerts waiting for an answer, lines to show.
    public static class UiHost
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        internal static readonly List<Alert> alerts = new List<Alert>();
        static int mainThread = -1;

        public static string Platform { get; set; } = Device.Android;
        public static SynchronizationContext Context { get; } = new MainContext();
        public static bool IsMainThread => mainThread == -1 || mainThread == Environment.CurrentManagedThreadId;
        public static event Action<string> Logged;
        // Raised once for each element when it first belongs to a shown page (platform renderers attach here).
        public static event Action<Element> ElementShown;

        internal static void Show(Element e)
        {
            if (e.Shown) return;
            e.Shown = true;
            ElementShown?.Invoke(e);
            foreach (var c in e.LogicalChildren.ToList()) if (c != null) Show(c);
        }

        public static IReadOnlyList<Alert> Alerts { get { lock (alerts) return alerts.ToList(); } }

        // Makes the calling thread the main thread, with the SynchronizationContext that posts to this queue.
        public static void AttachMainThread()
        {
            mainThread = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action)
        {
            lock (queue) { queue.Enqueue(action); Monitor.PulseAll(queue); }
        }

        internal static void OnMain(Action action)
        {
            if (IsMainThread) action(); else Post(action);
        }

        // Runs everything queued (including what the actions queue); returns how many ran.
        public static int RunPending()
        {
            if (mainThread == -1) AttachMainThread();
            int n = 0;
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return n; a = queue.Dequeue(); }
                n++;
                try { a(); }
                catch (Exception ex)
                {
                    var e = ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex;
                    Log("error: " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
            }
        }

        // Waits until something is queued or the time is up.
        public static bool WaitForWork(int milliseconds)
        {
            lock (queue) return queue.Count > 0 || Monitor.Wait(queue, milliseconds) && queue.Count > 0;
        }

        public static void Log(string line) => Logged?.Invoke(line);

        internal static async Task<string> Ask(string title, string message, bool actionSheet, string[] buttons)
        {
            var a = new Alert(title, message, actionSheet, buttons);
            lock (alerts) alerts.Add(a);
            return await a.Result;
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiHost.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                UiHost.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
