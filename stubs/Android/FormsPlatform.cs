// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs platform services (Android as
// the runtime platform, a main-thread queue that the phone stand-in runs, timers, opened links,
// alerts) and registers the [assembly: Dependency] and ExportRenderer attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Names the renderer that draws a view type on Android.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            SynchronizationContext.SetSynchronizationContext(new Platform.Android.AndroidPlatformServices.MainThreadContext());
            // The idiom is always Phone in this stub; Android chooses phone or tablet from the
            // screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) =>
            {
                // In this stub, alerts are only recorded and answered false at once; on Android a
                // dialog is shown and the task completes when the user picks a button.
                Platform.Android.AndroidPlatformServices.Alerts.Add(alert);
                alert.SetResult(false);
            });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            // This stub only keeps the application; Android's LoadApplication also shows its
            // MainPage.
            Application = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            Application?.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Application?.SendSleep();
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub returns an empty dictionary, whereas Android supplies the system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The device as Xamarin.Forms sees it; what the app asked of it (links, alerts) is kept for
    /// the phone stand-in.
    /// </summary>
    public class AndroidPlatformServices : IPlatformServices
    {
        static readonly ConcurrentQueue<Action> MainThreadQueue = new ConcurrentQueue<Action>();
        static readonly ConcurrentQueue<Action> FrameQueue = new ConcurrentQueue<Action>();
        static int _mainThread = Thread.CurrentThread.ManagedThreadId;

        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// True while an animation runs.
        /// </summary>
        public static bool Animating { get; private set; }
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        public AndroidPlatformServices()
        {
            _mainThread = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Runs the work queued for the main thread, animation frames included; false when there
        /// was no work but frames.
        /// </summary>
        public static bool RunMainThreadQueue()
        {
            bool ran = false;
            while (FrameQueue.TryDequeue(out var frame))
            {
                frame();
            }
            while (MainThreadQueue.TryDequeue(out var action))
            {
                action();
                ran = true;
            }
            return ran;
        }

        /// <summary>
        /// Awaits on the main thread resume on it, as on a phone's UI thread.
        /// </summary>
        public class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => MainThreadQueue.Enqueue(() => callback(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != _mainThread;

        /// <summary>
        /// Always Light in this stub, whereas Android follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThreadQueue.Enqueue(action);

        public Ticker CreateTicker() => new QueueTicker();

        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                default: return 18;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "isolated"));

        /// <summary>
        /// This stub only records the URI, whereas Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => OpenedUris.Add(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every view measures 100 by 20 in this stub, whatever the constraints; Android measures
        /// the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>
        /// The app's own files, in a folder of its private storage.
        /// </summary>
        class AppStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public AppStorage(string root)
            {
                _root = root;
            }

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        /// <summary>
        /// Animation frames every 16 ms, handed to the main-thread queue.
        /// </summary>
        class QueueTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer()
            {
                Animating = true;
                _timer = new Timer(_ => FrameQueue.Enqueue(() => SendSignals()), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                Animating = false;
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Stand-in for Plugin.CurrentActivity: the activity the app's MainActivity hands in.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        public global::Android.App.Activity Activity { get; set; }

        /// <summary>
        /// This stub keeps only the activity handed in, whereas the plugin also follows later
        /// activities through lifecycle callbacks.
        /// </summary>
        public void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Activity = activity;
        }
    }
}
