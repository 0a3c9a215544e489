// Stand-in for what Xamarin.Forms.Platform.Android gives Xamarin.Forms on a phone: the platform
// services (Android as the runtime platform, the main thread, timers, named sizes, opening a URL),
// the system resources, the screen's size, and the phone's network (on, or off so that requests fail).
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Phone
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly MainThread main;

        public PlatformServices(MainThread main) => this.main = main;

        public bool IsInvokeRequired => !main.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Android's sizes, in scaled pixels.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Storage();

        /// <summary>Device.OpenUri: the phone's browser opens the URL.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => main.StartTimer(interval, callback);

        public void QuitApplication() => Console.WriteLine("[phone] the app quits");

        /// <summary>Nothing is drawn, so a view without children takes no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>The app's isolated storage (Forms keeps its image cache there): a folder in the phone's data folder.</summary>
    sealed class Storage : IIsolatedStorageFile
    {
        static string PathOf(string path) =>
            System.IO.Path.Combine(Environment.GetEnvironmentVariable("GMA_PHONE_DATA"), "isolated_storage", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
    }

    /// <summary>Animations run to their end at once (nobody watches them).</summary>
    sealed class PhoneTicker : Ticker
    {
        readonly MainThread main;
        bool enabled;

        public PhoneTicker(MainThread main) => this.main = main;

        protected override void EnableTimer()
        {
            enabled = true;
            main.Post(Finish);
        }

        protected override void DisableTimer() => enabled = false;

        void Finish()
        {
            if (!enabled)
                return;
            SendFinish();
            if (enabled)
                main.StartTimer(TimeSpan.FromMilliseconds(16), () => { Finish(); return false; });
        }
    }

    /// <summary>The system styles a platform gives the app (Device.Styles).</summary>
    public sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size) =>
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>A 1080 x 2340 screen at 3 pixels per unit.</summary>
    sealed class ScreenInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The phone's network. Off: Connectivity reports none and every HttpClient that uses the default
    /// proxy (as `new HttpClient(new HttpClientHandler())` does) goes through a proxy that is not
    /// there, so its requests fail as they do without network. Counts the requests in flight.
    /// </summary>
    static class Network
    {
        static readonly IWebProxy online = HttpClient.DefaultProxy;
        static readonly RequestCounter counter = new RequestCounter();
        static int inFlight;

        static Network() { }

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Set(bool on)
        {
            Xamarin.Essentials.Connectivity.NetworkAccess = on ? Xamarin.Essentials.NetworkAccess.Internet : Xamarin.Essentials.NetworkAccess.None;
            HttpClient.DefaultProxy = on ? online : new Nowhere();
        }

        sealed class Nowhere : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            // a port on this machine where nothing listens: the connection is refused at once
            public Uri GetProxy(Uri destination) => new Uri("http://127.0.0.1:9/");
            public bool IsBypassed(Uri host) => false;
        }

        /// <summary>HttpClient's own events: RequestStart, and RequestStop once the response is read.</summary>
        sealed class RequestCounter : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                    EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart")
                    Interlocked.Increment(ref inFlight);
                else if (e.EventName == "RequestStop" && Interlocked.Decrement(ref inFlight) < 0)
                    Interlocked.Exchange(ref inFlight, 0);
            }
        }
    }
}
