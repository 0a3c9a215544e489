// Stand-in for MonkeyCache.FileStore: each entry is a JSON file (Newtonsoft) holding the data and
// its expiry, in a folder named by Barrel.ApplicationId inside the phone's data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MonkeyCache
{
    /// <summary>
    /// IBarrel here has only Add, Get and IsExpired, fewer members than MonkeyCache's interface.
    /// Barrel stores each key as a JSON file named by the key's SHA-256 hash.
    /// </summary>
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        bool IsExpired(string key);
    }
}

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        public static string ApplicationId { get; set; }

        public static IBarrel Current { get; } = new Barrel();

        static string FileOf(string key)
        {
            if (string.IsNullOrEmpty(ApplicationId))
                throw new InvalidOperationException("Barrel.ApplicationId must be set first");
            var dir = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, ApplicationId);
            Directory.CreateDirectory(dir);
            using (var sha = SHA256.Create())
            {
                var name = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "");
                return Path.Combine(dir, name + ".json");
            }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new JObject
            {
                ["expires"] = DateTime.UtcNow.Add(expireIn),
                ["data"] = JsonConvert.SerializeObject(data),
            };
            File.WriteAllText(FileOf(key), entry.ToString());
        }

        public T Get<T>(string key)
        {
            var file = FileOf(key);
            if (!File.Exists(file))
                return default(T);
            var entry = JObject.Parse(File.ReadAllText(file));
            return JsonConvert.DeserializeObject<T>((string)entry["data"]);
        }

        public bool IsExpired(string key)
        {
            var file = FileOf(key);
            if (!File.Exists(file))
                return true;
            var entry = JObject.Parse(File.ReadAllText(file));
            return (DateTime)entry["expires"] < DateTime.UtcNow;
        }
    }
}
