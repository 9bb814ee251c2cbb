// Stand-in for Java.Lang of Mono.Android: the peer base class of every Android object and Class.FromType,
// so that Context.GetSystemService(Class) can name a service by its managed type.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        /// <summary>Android creates the object and hands over its handle (no Java side here).</summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        /// <summary>Stand-in: the managed type the class stands for.</summary>
        public Type Type { get; }

        public static Class FromType(Type type) => new Class(type);
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Xamarin this copies the app's resource ids into the library Resource classes. Here the ids
        /// are written into each Resource class by hand, so there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
