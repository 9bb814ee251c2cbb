/*
 * Stores login, domain, master-data refresh and time-reporting settings in Xamarin.Essentials
 * preferences, with each property keyed by its own name through nameof. When a key is absent, each
 * getter returns a fixed default: an empty string, null, false, 0 or DateTime.MinValue. Flush
 * clears the whole preferences store, not only these keys.
 */
using System;
using System.Globalization;
using Xamarin.Essentials.Interfaces;

namespace LeistungApp.Adapters
{
    public class SettingsAdapter : ISettingsAdapter
    {
        readonly IPreferences _preferences;

        public SettingsAdapter(IPreferences preferences)
        {
            _preferences = preferences;
        }

        public string Username
        {
            // The key is the property name, so renaming the property drops any value saved under
            // the old name.
            get => _preferences.Get(nameof(Username), string.Empty);
            set => _preferences.Set(nameof(Username), value);
        }

        public string Password
        {
            get => _preferences.Get(nameof(Password), string.Empty);
            set => _preferences.Set(nameof(Password), value);
        }

        public bool RememberLogin
        {
            get => _preferences.Get(nameof(RememberLogin), false);
            set => _preferences.Set(nameof(RememberLogin), value);
        }

        public string Domain
        {
            // The default is null rather than an empty string, so callers can tell an unset domain
            // from an empty one.
            get => _preferences.Get(nameof(Domain), null);
            set => _preferences.Set(nameof(Domain), value);
        }

        public string LastMasterDataRefresh
        {
            get => _preferences.Get(nameof(LastMasterDataRefresh), null);
            set => _preferences.Set(nameof(LastMasterDataRefresh), value);
        }

        public int AllowReporingDaysBack
        {
            get => _preferences.Get(nameof(AllowReporingDaysBack), 0);
            set => _preferences.Set(nameof(AllowReporingDaysBack), value);
        }

        public bool IsTimeReporingAvailable
        {
            get => _preferences.Get(nameof(IsTimeReporingAvailable), false);
            set => _preferences.Set(nameof(IsTimeReporingAvailable), value);
        }

        /// <summary>
        /// Kept as round-trip text; no entry means null.
        /// </summary>
        public DateTime? TimeReporingAvailableAfter
        {
            // The "o" format keeps the DateTimeKind and RoundtripKind restores it, so a UTC value
            // reads back as UTC. Stored text in any other form makes DateTime.Parse throw
            // FormatException.
            get => _preferences.Get(nameof(TimeReporingAvailableAfter), null) is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : default(DateTime?);
            set => _preferences.Set(nameof(TimeReporingAvailableAfter), value?.ToString("o", CultureInfo.InvariantCulture));
        }

        public DateTime LastCredentialsCheckUtc
        {
            // This uses the DateTime overload of Preferences and reads as DateTime.MinValue when
            // no entry exists.
            get => _preferences.Get(nameof(LastCredentialsCheckUtc), DateTime.MinValue);
            set => _preferences.Set(nameof(LastCredentialsCheckUtc), value);
        }

        /// <summary>
        /// IPreferences.Clear wipes every stored preference, so all the properties above fall back
        /// to their defaults.
        /// </summary>
        public void Flush() => _preferences.Clear();
    }
}
