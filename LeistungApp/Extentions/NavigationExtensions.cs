/*
 * Closes the topmost popup or modal page without failing when nothing is open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class NavigationExtensions
    {
        private static IReadOnlyList<PopupPage> PopupStack => PopupNavigation.Instance.PopupStack;

        public static Task SafePopModalAsync(this INavigation self)
        {
            // Open popups take precedence, so a modal page beneath a popup stays until the popup
            // is gone.
            if (PopupStack.Any())
            {
                return self.PopPopupAsync();
            }

            // When both stacks are empty, an already completed task is returned, so awaiting
            // callers just continue.
            return self.ModalStack.Any() ? self.PopModalAsync() : Task.CompletedTask;
        }
    }
}
