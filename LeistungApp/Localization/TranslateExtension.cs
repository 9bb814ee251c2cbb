/*
 * XAML markup extension that looks up the Text key in the app's resource set and returns the
 * translated string.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Localization
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;

        private const string ResourceId = "LeistungApp.Localization.AppResources";

        /// <summary>
        /// The culture is captured when the extension is created, so a later change of
        /// AppResources.Culture affects only new instances.
        /// </summary>
        public TranslateExtension() => ci = AppResources.Culture;

        public String Text { get; set; }

        public Object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key yields an empty string rather than null.
            if (Text == null)
            {
                return "";
            }

            var rm = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = rm.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }

            return translation;
        }
    }
}
