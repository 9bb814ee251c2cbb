using System;
using Xamarin.Forms;

namespace Seldenor.FormsKit
{
    /// <summary>
    /// Entry with a tint colour, an optional underline, a clear or show-password button and a
    /// return key type; the platform renderer draws these.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public enum ExtendedEntryButton
        {
            None,
            Clear,
            ShowPassword
        }

        public enum ReturnKeyTypes
        {
            Default,
            Next,
            Done,
            Go
        }

        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty ButtonProperty =
            BindableProperty.Create(nameof(Button), typeof(ExtendedEntryButton), typeof(ExtendedEntry), ExtendedEntryButton.None);

        /// <summary>
        /// Raised to ask the renderer to drop the focus and hide the keyboard.
        /// </summary>
        public event EventHandler ForceUnfocusRequested;

        /// <summary>
        /// The renderer takes the keyboard's Next/Done from the platform and raises Completed: Next moves on
        /// to the following field of the page, else the keyboard closes.
        /// </summary>
        public ExtendedEntry()
        {
            Completed += (sender, e) =>
            {
                var tabIndex = TabIndex;
                if (ReturnKeyType != ReturnKeyTypes.Next
                    || !(this.FindNextElement(true, this.GetTabIndexesOnParentPage(out _), ref tabIndex) is VisualElement next && next.Focus()))
                {
                    ForceUnfocusRequested?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Colour of the button icon.
        /// </summary>
        public Color TintColor { get; set; }

        public bool HasUnderline
        {
            get => (bool)GetValue(HasUnderlineProperty);
            set => SetValue(HasUnderlineProperty, value);
        }

        public ExtendedEntryButton Button
        {
            get => (ExtendedEntryButton)GetValue(ButtonProperty);
            set => SetValue(ButtonProperty, value);
        }

        /// <summary>
        /// Read by the renderer when it attaches.
        /// </summary>
        public ReturnKeyTypes ReturnKeyType { get; set; }

        /// <summary>
        /// Lets the renderer report the native focus.
        /// </summary>
        public void SetIsFocusedProperty(bool isFocused) => SetValueFromRenderer(IsFocusedPropertyKey, isFocused);

        /// <summary>
        /// Lets the renderer report the keyboard's Next/Done.
        /// </summary>
        public void RaiseCompleted() => SendCompleted();
    }
}
