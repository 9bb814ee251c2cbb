// Stand-in for Xamarin.Essentials.Interfaces: the preferences, device and app info contracts, with
// the members the app and its HttpClient extension call.
using System;

namespace Xamarin.Essentials.Interfaces
{
    /// <summary>Persistent key/value settings of the app.</summary>
    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        int Get(string key, int defaultValue);
        DateTime Get(string key, DateTime defaultValue);
        /// <summary>A null value removes the key.</summary>
        void Set(string key, string value);
        void Set(string key, bool value);
        void Set(string key, int value);
        void Set(string key, DateTime value);
        void Clear();
    }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Platform { get; }
        string VersionString { get; }
    }

    public interface IAppInfo
    {
        string Name { get; }
        string VersionString { get; }
    }
}
