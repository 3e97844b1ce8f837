// Stand-in for Xamarin.Essentials' Preferences (package Xamarin.Essentials, whose served build
// only throws off a device), written from LanteTor's DeviceIDHelper: string settings kept in a JSON
// file, preferences.json, in the app's folder. That folder is FolderPath (host hook), by default
// the app's personal folder (Environment.SpecialFolder.Personal), where the Android head keeps
// its files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Host hook: the app's folder, which holds preferences.json.
        /// </summary>
        public static string FolderPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// The value kept under key, or defaultValue when there is none.
        /// </summary>
        public static string Get(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Read().TryGetValue(key, out string strValue) ? strValue : defaultValue;
            }
        }

        /// <summary>
        /// Keeps value under key.
        /// </summary>
        public static void Set(string key, string value)
        {
            lock (_lock)
            {
                Dictionary<string, string> values = Read();
                values[key] = value;

                Directory.CreateDirectory(FolderPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(FolderPath, "preferences.json"); }
        }

        private static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }
    }
}
