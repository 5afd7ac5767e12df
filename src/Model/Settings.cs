/*
 * Keeps the user's preferences, including the chosen proxy, as one JSON file in the
 * application-data folder. Load never throws and falls back to defaults, and Save rewrites the
 * whole file.
 */
using ElbeVex.Model.ProxyApi;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ElbeVex.Model
{
    public class UserSettings
    {
        public string defaultURL = "https://www.example.com/";
        public Proxy currentusedProxy;
        public bool popupDownloadWindowOnNewDownload = true;
        public bool createNewTabOnFavoriteClick = true;
    }

    /// <summary>
    /// The user's settings, kept as JSON in the user's application-data folder.
    /// </summary>
    public class Settings
    {
        private static readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeVex", "settings.json");

        public UserSettings lastOrCurrentUser = new UserSettings();

        public static bool Exists()
        {
            return File.Exists(path);
        }

        public static Settings Load()
        {
            try
            {
                // The ?? covers a file whose whole text is the JSON literal null, for which
                // Json.NET returns null; a missing or malformed file throws and ends in the catch.
                return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) ?? new Settings();
            }
            catch (Exception)
            {
                return new Settings();
            }
        }

        public void Save()
        {
            // WriteAllText fails when the ElbeVex folder is absent, so it is created first;
            // CreateDirectory does nothing when it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
