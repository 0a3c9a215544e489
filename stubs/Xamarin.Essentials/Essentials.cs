// Stand-in for the phone services of Xamarin.Essentials (the served package's netstandard build
// throws NotImplementedInReferenceAssembly for each of them). They act as the phone does: values
// are kept in a file of the phone's data folder (GMA_PHONE_DATA), a URL that the app opens is shown
// on the phone's screen (its console), the phone (stubs/Phone) sets the network, and the app's
// head sets the installed version and build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public enum DevicePlatform { Unknown, Android, iOS }

    public static class FileSystem
    {
        /// <summary>The phone's data folder: GMA_PHONE_DATA, else a folder in the user's temp.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GMA_PHONE_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "gma-phone");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    /// <summary>Key/value pairs of one file, written on every change, so each call is done when it returns.</summary>
    internal static class Store
    {
        static readonly object gate = new object();

        static string FileOf(string name) => Path.Combine(FileSystem.AppDataDirectory, name + ".txt");

        static Dictionary<string, string> Read(string name)
        {
            var values = new Dictionary<string, string>();
            var file = FileOf(name);
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Split(new[] { '\t' }, 2);
                    if (parts.Length == 2)
                        values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                }
            return values;
        }

        static void Write(string name, Dictionary<string, string> values)
        {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FileOf(name), lines);
        }

        public static string Get(string name, string key)
        {
            lock (gate)
                return Read(name).TryGetValue(key, out var value) ? value : null;
        }

        public static void Set(string name, string key, string value)
        {
            lock (gate)
            {
                var values = Read(name);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Write(name, values);
            }
        }
    }

    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get("secure_storage", key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            Store.Set("secure_storage", key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var had = Store.Get("secure_storage", key) != null;
            Store.Set("secure_storage", key, null);
            return had;
        }
    }

    public static class Preferences
    {
        public static bool Get(string key, bool defaultValue)
        {
            var value = Store.Get("preferences", key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static void Set(string key, bool value) => Store.Set("preferences", key, value.ToString());
    }

    public static class Connectivity
    {
        /// <summary>Internet unless the phone's network is switched off.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("[launcher] " + uri);
            return Task.FromResult(true);
        }
    }

    /// <summary>The installed package's version name and code, set by the app's head (as a manifest gives them).</summary>
    public static class AppInfo
    {
        public static string VersionString { get; set; } = "1.0";
        public static string BuildString { get; set; } = "1";
    }

    public static class VersionTracking
    {
        public static void Track() { }

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
