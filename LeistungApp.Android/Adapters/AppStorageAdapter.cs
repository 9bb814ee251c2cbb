using System;
using System.IO;
using LeistungApp.Adapters;

namespace LeistungApp.Droid.Adapters
{
    public class AppStorageAdapter : IAppStorageAdapter
    {
        /// <summary>
        /// Personal is the app's private files folder on Android.
        /// </summary>
        public string GetAppDataPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), fileName);
        }

        /// <summary>
        /// The versionCode of the installed package.
        /// </summary>
        public string GetBuildNumber()
        {
            var context = Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).LongVersionCode.ToString();
        }
    }
}
