// Stand-in for the phone platform (the Android/iOS renderers that load App, which can't be had
// here): it gives Xamarin.Forms the platform services it asks for and a main thread, prints the
// alerts, enables each page shown, as a renderer does, and acts on the page on top for the
// commands typed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using App4;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone
    {
        static Action<string> print;
        static readonly object alertReceiver = new object();
        static readonly MainThread mainThread = new MainThread();

        /// <summary>
        /// How long the phone waits, after the start and after each command, for what they started.
        /// </summary>
        static readonly TimeSpan Settling = TimeSpan.FromMilliseconds(500);

        NavigationPage navigation;

        /// <summary>
        /// Starts the app; output gets each line the phone shows (alerts, and what show prints).
        /// </summary>
        public Phone(Action<string> output)
        {
            if (print == null)
            {
                Device.PlatformServices = new Platform();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(alertReceiver, Page.AlertSignalName, (page, alert) =>
                {
                    print("alert: " + alert.Title + ": " + alert.Message);
                    alert.SetResult(false);
                });
            }
            print = output;
            mainThread.Run(() =>
            {
                navigation = (NavigationPage)new App().MainPage;
                navigation.Pushed += (sender, e) => e.Page.IsPlatformEnabled = true;
                navigation.IsPlatformEnabled = true;
                foreach (Page page in navigation.Navigation.NavigationStack)
                {
                    page.IsPlatformEnabled = true;
                }
            }, Settling);
        }

        public Page Top => navigation.CurrentPage;

        /// <summary>
        /// show | type NAME TEXT | tap NAME-OR-TEXT | toggle NAME, on the page on top.
        /// </summary>
        public void Do(string command) => mainThread.Run(() => Act(command), Settling);

        void Act(string command)
        {
            string[] words = command.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "show":
                    Show();
                    break;
                case "type":
                    string[] nameAndText = rest.Split(new[] { ' ' }, 2);
                    Find<Entry>(nameAndText[0]).Text = nameAndText.Length > 1 ? nameAndText[1] : "";
                    break;
                case "tap":
                    switch (Top.FindByName(rest) ?? Views(Top).OfType<Button>().FirstOrDefault(b => b.Text == rest))
                    {
                        case ImageButton image:
                            image.SendClicked();
                            break;
                        case Button button:
                            button.SendClicked();
                            break;
                        default:
                            throw new ArgumentException("no button " + rest + " on " + Top.GetType().Name);
                    }
                    break;
                case "toggle":
                    Switch toggle = Find<Switch>(rest);
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                default:
                    throw new ArgumentException("commands: show, type NAME TEXT, tap NAME-OR-TEXT, toggle NAME");
            }
        }

        T Find<T>(string name) where T : Element
        {
            return Top.FindByName(name) as T ?? throw new ArgumentException("no " + typeof(T).Name + " " + name + " on " + Top.GetType().Name);
        }

        void Show()
        {
            print("page: " + Top.GetType().Name);
            foreach (Element view in Views(Top))
            {
                string text = view is Label label ? label.Text : view is Entry entry ? entry.Text : view is Button button ? button.Text
                    : view is Switch toggle ? (toggle.IsToggled ? "on" : "off") : null;
                if (text != null || view is Entry)
                {
                    string name = Top.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(f => f.GetValue(Top) == view)?.Name;
                    print(view.GetType().Name + (name == null ? "" : " " + name) + ": " + text);
                }
            }
        }

        static IEnumerable<Element> Views(Element parent)
        {
            foreach (Element child in ((IElementController)parent).LogicalChildren)
            {
                yield return child;
                foreach (Element descendant in Views(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The phone's main thread, a thread of its own as on a phone: what is posted to it (the
        /// pages' awaits coming back) runs in turn.
        /// </summary>
        class MainThread : SynchronizationContext
        {
            readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
            readonly Thread thread;

            public MainThread()
            {
                thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (Action next in work.GetConsumingEnumerable())
                    {
                        next();
                    }
                }) { IsBackground = true };
                thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == thread;

            public override void Post(SendOrPostCallback callback, object state) => work.Add(() => callback(state));

            /// <summary>
            /// Runs action on the main thread, passing on what it throws, then waits the time given.
            /// </summary>
            public void Run(Action action, TimeSpan time)
            {
                var done = new TaskCompletionSource<bool>();
                Post(state =>
                {
                    try
                    {
                        action();
                        done.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        done.SetException(e);
                    }
                }, null);
                done.Task.GetAwaiter().GetResult();
                Thread.Sleep(time);
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Runs work on the main thread and answers the few questions the pages ask of a platform.
        /// </summary>
        class Platform : IPlatformServices
        {
            public bool IsInvokeRequired => !mainThread.IsCurrent;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => mainThread.Post(state => action(), null);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public Color GetNamedColor(string name) => Color.Default;
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                    case NamedSize.Large: case NamedSize.Title: return 22;
                    default: return 14;
                }
            }

            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
