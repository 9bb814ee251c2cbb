/*
 * Lets view models navigate by finding the active NavigationPage, either
 * Application.Current.MainPage itself or the Detail of a FlyoutPage main page. Push and pop calls
 * go through that page and do nothing when none is found. Navigation tasks are started but not
 * awaited, so callers get neither completion nor errors.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.Page;
using NavigationPage = Xamarin.Forms.NavigationPage;
using FlyoutPage = Xamarin.Forms.FlyoutPage;
using QuareVio.Lib;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class ViewModelExtensions
    {
        private static Application App => Application.Current;

        private static Page CurrentPage
        {
            get => App.MainPage is NavigationPage navigationPage ? navigationPage.CurrentPage : App.MainPage;
            set => App.MainPage = value;
        }


        private static Page MainPage => App.MainPage;

        /// <summary>
        /// A FlyoutPage whose Detail is not a NavigationPage, or any other kind of main page, gives
        /// null.
        /// </summary>
        private static NavigationPage CurrentNavigationPage => 
            App.MainPage is NavigationPage page ? page:
            App.MainPage is FlyoutPage flyoutPage && flyoutPage.Detail != null && flyoutPage.Detail is NavigationPage ? flyoutPage.Detail as NavigationPage : null;
            

        public static void PopPage(this ViewModelBase self)
        {
            if (CurrentNavigationPage == null)
                return;

            // Pops only when the visible page is bound to this view model, so a call from a view
            // model whose page is no longer on top leaves the stack alone.
            if (CurrentNavigationPage.CurrentPage?.BindingContext != null && CurrentNavigationPage.CurrentPage.BindingContext == self)
                CurrentNavigationPage.PopAsync();
        }

        public static void PopModalPage(this ViewModelBase self)
        {
            if (CurrentNavigationPage == null)
                return;

            // Unlike PopPage there is no binding-context check, so a call from any view model
            // closes the top modal page.
            CurrentNavigationPage.Navigation.SafePopModalAsync();
        }


        public static void PushPage(this ViewModelBase self, Page page)
        {
            if (CurrentNavigationPage != null)
                CurrentNavigationPage.PushAsync(page);
        }

        public static void PushModalPage(this ViewModelBase self, Page page, UIModalPresentationStyle presentationStyle = UIModalPresentationStyle.FormSheet)
        {
            if (CurrentNavigationPage == null)
                return;
            
            // Popup pages go to the popup plugin on tablets and on Android; on an iPhone a popup
            // is shown like any other modal page, wrapped in a NavigationPage.
            if (page is PopupPage popupPage && (self.IsTablet() || self.IsAndroid()))
                CurrentNavigationPage.Navigation.PushPopupAsync(popupPage);
            else
            {
                var navPage = new NavigationPage(page);

                // The presentation style only affects iOS, and FormSheet is used unless the caller
                // passes another.
                navPage.On<iOS>().SetModalPresentationStyle(presentationStyle);

                CurrentNavigationPage.Navigation.PushModalAsync(navPage);
            }
        }

        public static void SetRootPage(this ViewModelBase self, Page page, bool wrapInNavigationPage = false)
        {
            // Setting MainPage replaces the whole navigation hierarchy, so the previous stacks are
            // gone.
            App.MainPage = wrapInNavigationPage ? new NavigationPage(page) : page;
        }
    }
}
