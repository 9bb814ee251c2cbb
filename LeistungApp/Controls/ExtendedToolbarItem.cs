/*
 * Lets a toolbar item be shown or hidden by binding IsVisible: a change adds the item to its
 * parent ContentPage's ToolbarItems or removes it from them. The change is posted to the main
 * thread, and nothing happens while the item has no ContentPage parent.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Controls
{
    [Preserve(AllMembers = true)]
    public class ExtendedToolbarItem : ToolbarItem
    {
        /// <summary>
        /// The default of true means the item starts visible, and the callback only runs when the
        /// value actually changes.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ExtendedToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Null while the item is not attached or its parent is some other kind of element.
        /// </summary>
        public ContentPage ParentPage => Parent as ContentPage;

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var item = bindable as ExtendedToolbarItem;
            var newVisible = (bool)newvalue;

            // With no page the change is dropped, so setting IsVisible to false before the item
            // reaches a page does not remove it once it arrives.
            if (item.ParentPage == null)
                return;

            var items = item.ParentPage.ToolbarItems;

            // The collection edit runs on the main thread because it changes the page's UI; the
            // Contains checks make a repeated add or remove do nothing.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (newVisible && !items.Contains(item))
                {
                    items.Add(item);
                    return;
                }

                if (!newVisible && items.Contains(item))
                {
                    items.Remove(item);
                    return;
                }
            });
        }
    }
}
