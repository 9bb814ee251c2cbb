/*
 * Maps a shared text-content-type effect onto Android autofill hints for native text fields. On
 * attach, it marks the field as important for autofill and sets a username or password hint from
 * the effect's type. On detach, it restores automatic importance and clears the hints. Both steps
 * are skipped below the autofill API level.
 */
using System.Linq;
using Android.Views;
using Seldenor.PasswordAutofill.Android;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName(nameof(Seldenor))]
[assembly: ExportEffect(typeof(PlatformTextContentTypeEffect), nameof(TextContentTypeEffect))]
namespace Seldenor.PasswordAutofill.Android
{
    [Preserve(AllMembers = true)]
    public class PlatformTextContentTypeEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // The effect holding the chosen type is looked up among the element's effects; without
            // it there is nothing to map.
            TextContentTypeEffect? effect = (TextContentTypeEffect?)Element.Effects.FirstOrDefault(e => e is TextContentTypeEffect);
            if (effect is null || !ApiHelper.HasAutofillFramework)
            {
                return;
            }

            if (Control is global::Android.Widget.EditText editText)
            {
                // Yes makes the autofill service consider this field even where the system might
                // otherwise skip it.
                editText.ImportantForAutofill = ImportantForAutofill.Yes;
                switch (effect.Type)
                {
                    // Unrecognized types keep the field marked important but leave its existing
                    // hints unchanged.
                    default:
                        break;
                    case TextContentType.None:
                        // None clears any hints, so the service gets no explicit content type for
                        // the field.
                        editText.SetAutofillHints((string[]?)null);
                        break;
                    case TextContentType.Username:
                        editText.SetAutofillHints("username");
                        break;
                    case TextContentType.Password:
                        editText.SetAutofillHints("password");
                        break;
                }
            }
        }

        protected override void OnDetached()
        {
            if (!ApiHelper.HasAutofillFramework)
            {
                return;
            }

            if (Control is global::Android.Widget.EditText editText)
            {
                // Detaching undoes the attach settings, so a reused native control carries no
                // stale hint.
                editText.ImportantForAutofill = ImportantForAutofill.Auto;
                editText.SetAutofillHints((string[]?)null);
            }
        }
    }
}
