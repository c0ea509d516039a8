// Stand-in for Xamarin.Essentials.SecureStorage (key/value store for secrets): keeps the
// values in a JSON object in one file per OS user. The file is plain text (not encrypted);
// on Unix it is made readable by its owner only (mode 0600).
// Path: $OBREREN_SECURE_STORAGE (a file path) if set, else
// <LocalApplicationData>/OBREREN.Mobile/securestorage.json (~/.local/share/... on Linux).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object gate = new object();

        static readonly DataContractJsonSerializer serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, string>),
            new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        public static Task<string> GetAsync(string key)
        {
            CheckKey(key);
            lock (gate)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            CheckKey(key);
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            CheckKey(key);
            lock (gate)
            {
                var values = Read();
                if (!values.Remove(key))
                    return false;
                Write(values);
                return true;
            }
        }

        static void CheckKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));
        }

        static string FilePath
        {
            get
            {
                var fromEnv = Environment.GetEnvironmentVariable("OBREREN_SECURE_STORAGE");
                if (!string.IsNullOrEmpty(fromEnv))
                    return fromEnv;
                // DoNotVerify: without it the path is "" when ~/.local/share does not exist yet.
                var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.DoNotVerify);
                if (string.IsNullOrEmpty(data))
                    throw new InvalidOperationException("No per-user data folder; set OBREREN_SECURE_STORAGE to a file path.");
                return Path.Combine(data, "OBREREN.Mobile", "securestorage.json");
            }
        }

        // A missing or unreadable file counts as empty.
        static Dictionary<string, string> Read()
        {
            try
            {
                using (var stream = File.OpenRead(FilePath))
                    return (Dictionary<string, string>)serializer.ReadObject(stream)
                        ?? new Dictionary<string, string>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                                      || e is System.Runtime.Serialization.SerializationException)
            {
                return new Dictionary<string, string>();
            }
        }

        // Write to a temporary file beside the target, restrict it, then move it into place.
        static void Write(Dictionary<string, string> values)
        {
            var path = Path.GetFullPath(FilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            using (var stream = new FileStream(temp, FileMode.Create, FileAccess.Write))
                serializer.WriteObject(stream, values);
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                chmod(temp, 0x180); // 0600
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }

        [DllImport("libc", SetLastError = true)]
        static extern int chmod(string path, int mode);
    }
}
