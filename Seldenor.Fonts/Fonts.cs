/*
 * Supplies font name strings for Android and iOS in two forms: raw values under Native and values
 * for Xamarin.Forms. The Forms Font Awesome entries for Android add a "#family" suffix to the
 * Native file path. The other Forms entries return the Native value unchanged, so editing a Native
 * value changes its Forms counterpart too.
 */
namespace Seldenor.Fonts
{
    public static class Fonts
    {
        /// <summary>
        /// On Android the Font Awesome entries are relative font file paths, and on iOS they are
        /// family names.
        /// </summary>
        public static class Native
        {
            public static string FA5Regular_Android
            {
                get { return "Fonts/fontawesome-free-regular-5.7.2.ttf"; }
            }

            public static string FA5_Android
            {
                get { return "Fonts/fontawesome-free-solid-5.7.2.ttf"; }
            }
            public static string FA5Regular_iOS
            {
                get { return "Font Awesome 5 Free Regular"; }
            }

            public static string FA5_iOS
            {
                get { return "Font Awesome 5 Free Solid"; }
            }
            /// <summary>
            /// The monospace entries name system families rather than bundled files.
            /// </summary>
            public static string Monospace_Android
            {
                get { return "monospace"; }
            }

            public static string Monospace_iOS
            {
                get { return "Courier New"; }
            }
        }

        public static class XamarinForms
        {
            public static string FA5Regular_Android
            {
                // For example, this yields "Fonts/fontawesome-free-regular-5.7.2.ttf#Font Awesome
                // 5 Free Regular", which is the file path joined by "#" to the same family name
                // iOS uses.
                get { return $"{Fonts.Native.FA5Regular_Android}#Font Awesome 5 Free Regular"; }
            }

            public static string FA5_Android
            {
                get { return $"{Fonts.Native.FA5_Android}#Font Awesome 5 Free Solid"; }
            }
            /// <summary>
            /// There is no file path to join here, so the Native value passes through unchanged.
            /// </summary>
            public static string FA5Regular_iOS
            {
                get { return Fonts.Native.FA5Regular_iOS; }
            }

            public static string FA5_iOS
            {
                get { return Fonts.Native.FA5_iOS; }
            }

            public static string Monospace_Android
            {
                get { return Fonts.Native.Monospace_Android; }
            }

            public static string Monospace_iOS
            {
                get { return Fonts.Native.Monospace_iOS; }
            }
        }
    }
}
