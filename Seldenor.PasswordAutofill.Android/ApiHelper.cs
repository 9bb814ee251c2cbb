/*
 * Exposes a check, made once, of whether the running Android version has the autofill framework.
 */
using Android.OS;
using Xamarin.Forms.Internals;

namespace Seldenor.PasswordAutofill.Android
{
    [Preserve(AllMembers = true)]
    internal static class ApiHelper
    {
        public static readonly bool HasAutofillFramework = Build.VERSION.SdkInt >= BuildVersionCodes.O; // 26
    }
}
