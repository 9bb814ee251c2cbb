// Stand-in for Xamarin.Essentials.Implementation: preferences kept in a file in the app's data folder,
// device and app info read from the running program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class PreferencesImplementation : IPreferences
    {
        readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "xamarinessentials.preferences.xml");
        readonly Dictionary<string, string> _values;

        public PreferencesImplementation()
        {
            _values = File.Exists(_path)
                ? XElement.Load(_path).Elements().ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        public string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
        public bool Get(string key, bool defaultValue) => Read(key) is string s ? bool.Parse(s) : defaultValue;
        public int Get(string key, int defaultValue) => Read(key) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public DateTime Get(string key, DateTime defaultValue) => Read(key) is string s ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)) : defaultValue;

        public void Set(string key, string value) => Write(key, value);
        public void Set(string key, bool value) => Write(key, value.ToString());
        public void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));
        public void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        public void Clear()
        {
            lock (_values)
            {
                _values.Clear();
                Save();
            }
        }

        string Read(string key)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : null;
        }

        void Write(string key, string value)
        {
            lock (_values)
            {
                if (value == null)
                    _values.Remove(key);
                else
                    _values[key] = value;
                Save();
            }
        }

        void Save() => new XElement("map", _values.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value))).Save(_path);
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>
        /// Gives the machine name, where Xamarin.Essentials gives the device's model.
        /// </summary>
        public string Model => Environment.MachineName;
        public string Platform => Environment.OSVersion.Platform.ToString();
        public string VersionString => Environment.OSVersion.Version.ToString();
    }

    public class AppInfoImplementation : IAppInfo
    {
        static AssemblyName App => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();

        public string Name => App.Name;
        /// <summary>
        /// The entry assembly's version, where Xamarin.Essentials gives the app package's version
        /// name.
        /// </summary>
        public string VersionString => App.Version.ToString();
    }
}
