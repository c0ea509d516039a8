// Stand-in for Xamarin.Essentials.SecureStorage (key/value store for secrets): keeps the values, in plain text, in one
// JSON file: $OBREREN_SECURE_STORAGE if set, else <LocalApplicationData>/OBREREN.Mobile/securestorage.json
// (~/.local/share/... on Linux).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, string>), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        // DoNotVerify: without it the path is "" when ~/.local/share does not exist yet.
        static string FilePath => Environment.GetEnvironmentVariable("OBREREN_SECURE_STORAGE") ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            "OBREREN.Mobile", "securestorage.json");

        public static Task<string> GetAsync(string key)
            => Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);

        /// <summary>
        /// This stub stores a null value and accepts an empty or blank key, where
        /// Xamarin.Essentials throws ArgumentNullException for both.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            var values = Read();
            values[key] = value;
            Write(values);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var values = Read();
            if (!values.Remove(key))
                return false;
            Write(values);
            return true;
        }

        static Dictionary<string, string> Read()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            using (var stream = File.OpenRead(path))
                return (Dictionary<string, string>)serializer.ReadObject(stream);
        }

        static void Write(Dictionary<string, string> values)
        {
            var path = Path.GetFullPath(FilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                serializer.WriteObject(stream, values);
        }
    }
}
