/*
 * Extension methods on any object that choose values or answer questions from
 * Device.RuntimePlatform and Device.Idiom. The receiver is never read, so they work on any
 * instance, or even on null. Only iOS and Android platforms and phone and tablet idioms are
 * recognised.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class XamarinExtensions
    {
        public static T OnPlatform<T>(this object ignored, T iOS, T Android)
        {
            // Only iOS and Android are handled: OnPlatform(1, 2) returns 1 on iOS and 2 on
            // Android, and any other platform throws InvalidOperationException.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return Android;
                default:
                    throw new InvalidOperationException($"Platform {Device.RuntimePlatform} is not supported");
            }
        }

        public static T OnIdiom<T>(this object ignored, T phone, T tablet)
        {
            // Any idiom other than phone or tablet, such as desktop or TV, throws instead of
            // picking a value.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    throw new InvalidOperationException($"Idiom {Device.Idiom} is not supported");
            }
        }

        public static bool IsiOS(this object ignored)
        {
            return Device.RuntimePlatform == Device.iOS;
        }
        public static bool IsAndroid(this object ignored)
        {
            return Device.RuntimePlatform == Device.Android;
        }

        public static bool IsPhone(this object ignored)
        {
            return Device.Idiom == TargetIdiom.Phone;
        }

        public static bool IsTablet(this object ignored)
        {
            return Device.Idiom == TargetIdiom.Tablet;
        }

        /// <summary>
        /// True only on an iOS phone; an iPad gives false.
        /// </summary>
        public static bool IsiPhone(this object ignored)
        {
            return Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone;
        }
    }
}
