// Stand-in helper (no Essentials counterpart): the phone's data folder and its settings file,
// shared with the Plugins stand-in (Plugin.Settings keeps its values in the same file), and the
// picture that the camera and the gallery hand out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Data folder = DORRANOR_DATA, else LocalApplicationData/dorranor-phone. Settings live in
    /// {data}/settings.json as one JSON object of key and value; every read goes to the file, so
    /// changes made between runs or by tests are seen at once.
    /// </summary>
    internal static class StubData
    {
        private static readonly object gate = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DORRANOR_DATA");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorranor-phone") : folder;
            }
        }

        public static string SubFolder(string name)
        {
            var path = Path.Combine(Folder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Reads the settings; a JSON string gives its text, any other value (true, 12) its raw
        /// JSON text, null gives null.
        /// </summary>
        public static Dictionary<string, string> ReadSettings()
        {
            lock (gate)
            {
                var settings = new Dictionary<string, string>();
                var file = Path.Combine(Folder, "settings.json");
                if (!File.Exists(file))
                {
                    return settings;
                }

                using (var document = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    foreach (var property in document.RootElement.EnumerateObject())
                    {
                        var value = property.Value;
                        settings[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? null : value.GetRawText();
                    }
                }

                return settings;
            }
        }

        /// <summary>
        /// Reads the settings, lets the caller change them and writes them back at once.
        /// </summary>
        public static void UpdateSettings(Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var settings = ReadSettings();
                change(settings);
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, "settings.json"), JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        public static string Setting(string key)
        {
            return ReadSettings().TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// Takes the newest file (then the first by name) of the folder that setting
        /// "StubPictureFolder" names and copies it under a new name into the cache folder, so the app
        /// may resize or delete it while an earlier copy is still open. Null when there is no such
        /// file, as when the user cancels.
        /// </summary>
        public static string TakePicture()
        {
            var folder = Setting("StubPictureFolder");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return null;
            }

            var picture = new DirectoryInfo(folder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal).FirstOrDefault();
            if (picture == null)
            {
                return null;
            }

            var copy = Path.Combine(FileSystem.CacheDirectory, Guid.NewGuid().ToString("N").Substring(0, 8) + "_" + picture.Name);
            picture.CopyTo(copy, true);
            return copy;
        }
    }
}
