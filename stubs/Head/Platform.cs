// Stand-in for the phone's platform (the Android head that cannot be built here): the platform
// services Xamarin.Forms asks for, and the implementations the app takes from DependencyService.
using App.Escola.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Escola.Head
{
    class PlatformServices : IPlatformServices
    {
        readonly Phone _phone;

        public PlatformServices(Phone phone)
        {
            _phone = phone;
        }

        public bool IsInvokeRequired => !_phone.OnMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, where Android follows the device's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _phone.Post(action);
        public Ticker CreateTicker() => new HeadTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small:
                case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Large: return 20;
                case NamedSize.Header: return 22;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// Every view measures 100 by 20, where Android measures the real native control, so sizes
        /// computed by layout differ from a phone's.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();
        /// <summary>
        /// Opening a link only prints it, where Android hands the address to another app such as a
        /// browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");
        public void QuitApplication() => _phone.Quit();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _phone.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }
    }

    /// <summary>The app's own storage (Xamarin.Forms keeps its image cache there): the data folder.</summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Phone.DataFolder, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class HeadTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => _timer?.Dispose();
    }

    class HeadDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept as JSON in the data folder between starts.</summary>
    class PropertiesStore : IDeserializer
    {
        static string FilePath => Path.Combine(Phone.DataFolder, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (var item in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
                {
                    properties[item.Key] = item.Value;
                }
            }

            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            // Values are saved as their ToString text and read back as strings, so a number or
            // bool property comes back as a string. Xamarin.Forms on Android keeps the stored
            // types.
            var text = properties.ToDictionary(x => x.Key, x => x.Value?.ToString());
            File.WriteAllText(FilePath, JsonSerializer.Serialize(text));
            return Task.CompletedTask;
        }
    }

    class HeadPath : IPath
    {
        public string GetPath(string DBName) => Path.Combine(Phone.DataFolder, DBName);
    }

    /// <summary>Downloaded attachments go to the downloads folder inside the data folder.</summary>
    class HeadFileSave : IFileSave
    {
        public string Save(string filename, byte[] bytes)
        {
            var folder = Path.Combine(Phone.DataFolder, "downloads");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Path.GetFileName(filename));
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }

    /// <summary>Whether this device lets the app notify: the head's setting APPESCOLA_NOTIFICATIONS.</summary>
    public class HeadNotifications : INotificationsInterface
    {
        public static bool Allowed { get; set; } = Environment.GetEnvironmentVariable("APPESCOLA_NOTIFICATIONS") != "off";

        public bool RegisteredForNotifications() => Allowed;
    }
}
