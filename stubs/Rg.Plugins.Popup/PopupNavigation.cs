// Stand-in for Rg.Plugins.Popup's PopupNavigation and its INavigation extensions: popups are shown
// as modal pages and kept on their own stack.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>The open popups, the topmost last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        internal async Task PushAsync(INavigation navigation, PopupPage page)
        {
            await navigation.PushModalAsync(page);
            _popupStack.Add(page);
        }

        internal Task PopAsync(INavigation navigation)
        {
            _popupStack.Remove(_popupStack.Last());
            return navigation.PopModalAsync();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class PopupNavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page) => PopupNavigation.Instance.PushAsync(navigation, page);

        /// <summary>Closes the topmost popup.</summary>
        public static Task PopPopupAsync(this INavigation navigation) => PopupNavigation.Instance.PopAsync(navigation);
    }
}
