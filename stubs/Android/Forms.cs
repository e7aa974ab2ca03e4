// Stand-in for Xamarin.Forms.Forms (Init, Context) of Xamarin.Forms.Platform.Android: Init installs the Forms platform
// services of this device (Device.PlatformServices with Device.Android as the platform, Device.Info, an
// ISystemResourcesProvider), hands alerts and action sheets to the device console, and registers the
// [assembly: ExportRenderer] and [assembly: Dependency] attributes of the loaded assemblies. Each Init starts fresh.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.Platform.Reset();
            PopupNavigation.Instance.Reset();
            DeviceScreen.Start();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(new DisplayMetrics());
            // Always Phone in this stub, whereas Xamarin.Forms chooses the idiom from the device's
            // configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResources>();
            // Registers the renderers of the loaded assemblies; the registrar then lets DependencyService read their
            // [assembly: Dependency] attributes.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        readonly DisplayMetrics metrics;

        public AndroidDeviceInfo(DisplayMetrics metrics)
        {
            this.metrics = metrics;
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    class AndroidSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary in this stub, whereas Xamarin.Forms fills it with the Device.Styles
        /// entries such as BodyStyle.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Animations have no frames to wait for on this screen: each one the ticker starts is finished on the main thread.
    class AndroidTicker : Ticker
    {
        protected override void EnableTimer()
        {
            DeviceScreen.Post(SendFinish);
        }

        protected override void DisableTimer()
        {
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Always false in this stub, unlike Xamarin.Forms on Android, which reports true when
        /// called off the main looper thread.
        /// </summary>
        public bool IsInvokeRequired => false;

        /// <summary>
        /// Fixed to Light here, whereas Xamarin.Forms reads the night mode of the device's
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => DeviceScreen.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Only file URIs are read in this stub, unlike Xamarin.Forms, which fetches other URIs
        /// over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (!uri.IsFile)
            {
                throw new NotSupportedException("This device has no network: " + uri);
            }
            return Task.FromResult<Stream>(File.OpenRead(uri.LocalPath));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidAppStorage();

        public void OpenUriAction(Uri uri) => DeviceScreen.OpenUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => DeviceScreen.Post(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        // Views have no native widgets to measure here; each asks for a plain 100x40 within its constraints.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(40, heightConstraint)));
        }
    }

    // The app's private files (Forms keeps its image cache there): $SELNONIX_DATA/app-files.
    class AndroidAppStorage : IIsolatedStorageFile
    {
        static string PathOf(string path)
        {
            return DatiDispositivo.Percorso("app-files", path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(PathOf(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }
}
