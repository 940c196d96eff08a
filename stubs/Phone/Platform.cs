// Stand-in for the phone's Xamarin.Forms platform, which no package here serves: the platform
// services, one main thread with its SynchronizationContext, timers and the system resources.
// It renders nothing; Screen.cs prints the pages as text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BralaVex.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The phone's UI thread: whoever pumps it runs the posted work, the timers' callbacks and
    /// the continuations of the app's awaits. It counts the running async void methods and the
    /// pending timers, so that it can tell when the app is quiet.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;
        int timers;
        public int ThreadId { get; private set; } = -1;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
                d(state);
            else
            {
                var done = new ManualResetEventSlim();
                queue.Add(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref timers);
            Timer timer = null;
            timer = new Timer(_ => Post(s =>
            {
                timer?.Dispose();
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) StartTimer(interval, callback);
                    Interlocked.Decrement(ref timers);
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs the main thread until the app has been quiet for a moment (nothing queued, no
        /// async void method running, no timer pending), or until the limit; idle runs between
        /// the steps. With quiet false it runs for the whole limit.
        /// </summary>
        public void Pump(TimeSpan limit, Action idle, bool quiet = true)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            ThreadId = Environment.CurrentManagedThreadId;
            try
            {
                var end = DateTime.UtcNow + limit;
                DateTime? calmSince = null;
                while (DateTime.UtcNow < end)
                {
                    if (queue.TryTake(out Action action, 20))
                    {
                        action();
                        calmSince = null;
                        continue;
                    }
                    idle();
                    if (!quiet || queue.Count > 0 || operations > 0 || timers > 0)
                        calmSince = null;
                    else if (calmSince == null)
                        calmSince = DateTime.UtcNow;
                    else if (DateTime.UtcNow - calmSince > TimeSpan.FromMilliseconds(100))
                        return;
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    /// <summary>
    /// The Xamarin.Forms platform services of the phone, Android as its runtime platform.
    /// </summary>
    public class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        readonly Action<string> print;

        public PlatformServices(MainLoop loop, Action<string> print)
        {
            this.loop = loop;
            this.print = print;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != loop.ThreadId;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public bool Quit { get; private set; }

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public void OpenUriAction(Uri uri) => print("opened: " + uri.OriginalString);
        public void QuitApplication() => Quit = true;
        public Ticker CreateTicker() => new IdleTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return await new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        /// <summary>
        /// Every view measures as its requested size, else as a line of the screen's width.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(widthConstraint, Phone.ScreenWidth);
            double height = view.HeightRequest >= 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(width, height));
        }

        /// <summary>
        /// Nothing on this phone animates.
        /// </summary>
        class IdleTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    /// <summary>
    /// The app's own storage (the image cache): a folder in the app's data folder.
    /// </summary>
    public class AppStorage : IIsolatedStorageFile
    {
        readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "storage");

        string Full(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>
    /// The phone's screen.
    /// </summary>
    public class ScreenInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);
        public override Size ScaledScreenSize => PixelScreenSize;
        public override double ScalingFactor => 1;
    }

    /// <summary>
    /// The phone's system resources: none beyond Xamarin.Forms' own.
    /// </summary>
    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The folder of the app's bundled files, for the pages' WebViews.
    /// </summary>
    public class BaseUrl : IBaseUrl
    {
        public string Get() => new Uri(AppContext.BaseDirectory).AbsoluteUri;
    }
}
