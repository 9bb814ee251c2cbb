// Stand-in for Android.Content, Android.Content.Res and Android.Util of Mono.Android: contexts with their
// system services and display metrics, and the device log (written to stderr).
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views.Autofill;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string AutofillService = "autofill";

        static readonly Dictionary<string, Type> s_serviceTypes = new Dictionary<string, Type>
        {
            [InputMethodService] = typeof(InputMethodManager),
            [AutofillService] = typeof(AutofillManager),
        };

        static readonly Dictionary<Type, Java.Lang.Object> s_services = new Dictionary<Type, Java.Lang.Object>();

        /// <summary>
        /// Context is concrete here and has a public constructor, while Android's Context is
        /// abstract.
        /// </summary>
        public Context()
        {
        }

        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Resources Resources { get; } = new Resources();

        public string PackageName => Android.Content.PM.PackageManager.Installed.PackageName;

        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        /// <summary>
        /// Only input_method and autofill resolve here. Any other name, such as the window or
        /// connectivity service, gives null, while Android serves those as well.
        /// </summary>
        public Java.Lang.Object? GetSystemService(string name) =>
            s_serviceTypes.TryGetValue(name, out var type) ? GetSystemService(Class.FromType(type)) : null;

        /// <summary>The device's system services are one instance each, shared by all contexts.</summary>
        public Java.Lang.Object? GetSystemService(Class serviceClass)
        {
            if (!s_serviceTypes.ContainsValue(serviceClass.Type))
            {
                return null;
            }

            lock (s_services)
            {
                if (!s_services.TryGetValue(serviceClass.Type, out var service))
                {
                    service = (Java.Lang.Object)Activator.CreateInstance(serviceClass.Type, true)!;
                    s_services.Add(serviceClass.Type, service);
                }

                return service;
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    /// <summary>The stand-in device's screen: 720 x 1280 px at density 2 (xhdpi).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; } = 2f;
        public int WidthPixels { get; } = 720;
        public int HeightPixels { get; } = 1280;
    }

    /// <summary>The device log is this process's standard error.</summary>
    public static class Log
    {
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);

        static int Write(char level, string tag, string msg)
        {
            var line = $"{level}/{tag}: {msg}";
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}
