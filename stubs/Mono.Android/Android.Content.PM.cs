// Stand-in for Android.Content.PM of Mono.Android: the installed app's package info, read from its
// AndroidManifest.xml, which the app's build puts beside the program.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
        None = 0,
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, long longVersionCode)
        {
            PackageName = packageName;
            LongVersionCode = longVersionCode;
        }

        public string PackageName { get; }
        public long LongVersionCode { get; }
    }

    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";

        internal PackageManager()
        {
        }

        internal static PackageInfo Installed { get; } = ReadManifest();

        /// <summary>
        /// The flags are ignored here. On Android they choose which optional parts of the package
        /// info are filled in.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == Installed.PackageName ? Installed : throw new NameNotFoundException(packageName);

        static PackageInfo ReadManifest()
        {
            var manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            return new PackageInfo((string)manifest.Attribute("package"), (long?)manifest.Attribute(s_android + "versionCode") ?? 0);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
