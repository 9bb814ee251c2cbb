/*
 * Defines a Forms effect carrying a content type (none, username or password), routed to platform
 * code by its effect id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Seldenor.PasswordAutofill.Core
{
    [Preserve(AllMembers = true)]
    public enum TextContentType
    {
        None,
        Username,
        Password,
    }

    [Preserve(AllMembers = true)]
    public class TextContentTypeEffect : RoutingEffect
    {
        public TextContentType Type { get; set; }

        /// <summary>
        /// This id must match a registered platform effect's group and export name, or nothing
        /// attaches.
        /// </summary>
        public TextContentTypeEffect() : base("Seldenor.TextContentTypeEffect")
        {
        }
    }
}
