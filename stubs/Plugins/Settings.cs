// Stand-in for Plugin.Settings (CrossSettings): values kept in the phone's settings file
// {data}/settings.json, read on every get and written on every change. Strings are stored as they
// are, dates in round-trip form; storing a null string removes the key.
using System;
using System.Globalization;
using Xamarin.Essentials;

namespace Plugin.Settings
{
    /// <summary>
    /// Entry point of the settings plugin.
    /// </summary>
    public static class CrossSettings
    {
        public static SettingsImplementation Current { get; } = new SettingsImplementation();
    }

    /// <summary>
    /// The overloads the app calls; a missing or unreadable value gives the default.
    /// </summary>
    public class SettingsImplementation
    {
        public string GetValueOrDefault(string key, string defaultValue)
        {
            return StubData.ReadSettings().TryGetValue(key, out var value) && value != null ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return bool.TryParse(GetValueOrDefault(key, (string)null), out var value) ? value : defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            return DateTime.TryParse(GetValueOrDefault(key, (string)null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            StubData.UpdateSettings(settings =>
            {
                if (value == null)
                {
                    settings.Remove(key);
                }
                else
                {
                    settings[key] = value;
                }
            });
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value) => AddOrUpdateValue(key, value ? "true" : "false");

        public bool AddOrUpdateValue(string key, DateTime value) => AddOrUpdateValue(key, value.ToString("o", CultureInfo.InvariantCulture));
    }
}
