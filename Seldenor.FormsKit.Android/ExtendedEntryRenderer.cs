/*
 * Connects an ExtendedEntry to a native Android EditText. On first attachment it saves the native
 * background, applies the underline and return-key settings, and subscribes to text, focus, touch
 * and editor-action events. A tap on the trailing compound drawable acts as a clear or
 * show-password button, and the button's icon is refreshed as the text changes. Changes to the
 * button and underline properties are handled here without calling the base renderer. Dispose
 * removes the subscriptions under the same flag, and the element can force unfocus through
 * ForceUnfocusRequested.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using Seldenor.Fonts;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ImageSource = Xamarin.Forms.ImageSource;
using TextChangedEventArgs = Android.Text.TextChangedEventArgs;

namespace Seldenor.FormsKit.Android
{
    /// <summary>
    /// Android renderer for <see cref="ExtendedEntry"/>.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Set once the native handlers are attached, so a repeated OnElementChanged does not
        /// subscribe twice. Dispose checks it to decide whether to unsubscribe.
        /// </summary>
        private bool _isListeningAlready;
        /// <summary>
        /// Holds the EditText's original background so SetBackground can put it back after it has
        /// set the background to null.
        /// </summary>
        private Drawable? _defaultBackground;

        public static void Init()
        {
            //Initializer
        }

        /// <inheritdoc />
        public ExtendedEntry? ExtendedElement => (ExtendedEntry?)Element;

        /// <inheritdoc />
        public ExtendedEntryRenderer(Context context)
          : base(context)
        {
            //Constructor
        }

        /// <inheritdoc />
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Runs once per renderer. A later element does not get SetBackground or
            // SetupReturnButton reapplied here; only a later HasUnderline change calls
            // SetBackground again.
            if (Control != null && !_isListeningAlready)
            {
                _isListeningAlready = true;

                // Must be read before SetBackground, because SetBackground may null the background
                // and the original would then be lost.
                _defaultBackground = Control.Background;

                SetBackground();
                SetupReturnButton();

                Control.TextChanged += EditText_TextChanged;
                Control.FocusChange += EditText_FocusChange;
                Control.Touch += EditText_Touch;
                Control.EditorAction += EditText_EditorAction;
            }

            // Moves the ForceUnfocusRequested subscription from the old element to the new one.
            // The cast assumes the old element is an ExtendedEntry.
            if (e.NewElement != null)
            {
                if (e.OldElement != null)
                {
                    ((ExtendedEntry)e.OldElement).ForceUnfocusRequested -= Element_ForceUnfocusRequested;
                }

                ExtendedElement!.ForceUnfocusRequested += Element_ForceUnfocusRequested;
            }
        }

        /// <inheritdoc />
        protected override void OnElementPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A Button change only redraws the view. The icon itself changes on the next text
            // change or tap.
            if (e.PropertyName == ExtendedEntry.ButtonProperty.PropertyName)
            {
                Invalidate();
            }
            else if (e.PropertyName == ExtendedEntry.HasUnderlineProperty.PropertyName)
            {
                SetBackground();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void SetBackground()
        {
            // Example: with HasUnderline false the background becomes null. Turning it back to
            // true restores _defaultBackground, but only when no background is currently set.
            if (ExtendedElement!.HasUnderline)
            {
                if (Control.Background == null)
                {
                    Control.Background = _defaultBackground;
                }
            }
            else if (Control.Background != null)
            {
                Control.Background = null;
            }
        }

        private void EditText_Touch(object? sender, TouchEventArgs e)
        {
            // Only finger-up events are examined. All others stay unhandled, so the EditText keeps
            // its normal cursor and selection behaviour.
            if (e.Event!.Action != MotionEventActions.Up)
            {
                e.Handled = false;
            }
            else if (ExtendedElement!.Button != ExtendedEntry.ExtendedEntryButton.Clear &&
                     ExtendedElement.Button != ExtendedEntry.ExtendedEntryButton.ShowPassword)
            {
                e.Handled = false;
            }
            else
            {
                // Refreshes the icon before the hit test, so the bounds below belong to the
                // current drawable.
                if (Control!.Text != null)
                {
                    UpdateButtonIcon();
                }

                // Index 2 of GetCompoundDrawables is the right-side drawable. Without one, the tap
                // is left unhandled.
                if (Control.GetCompoundDrawables()[2] != null)
                {
                    var buttonIcon = Control.GetCompoundDrawables()[2];
                    // Example: with Control.Right 500 and an icon 40 wide, taps with X from 460 to
                    // 500 count as a button press.
                    if (e.Event.GetX() >= Control.Right - buttonIcon!.Bounds.Width() &&
                        e.Event.GetX() <= Control.Right)
                    {
                        if (ExtendedElement.Button == ExtendedEntry.ExtendedEntryButton.Clear)
                        {
                            Control.Text = string.Empty;
                        }
                        else if (ExtendedElement.Button == ExtendedEntry.ExtendedEntryButton.ShowPassword)
                        {
                            Element.IsPassword = !Element.IsPassword;
                            // The glyph follows the new IsPassword state at once.
                            UpdateButtonIcon();

                            // Puts the cursor at the end of the text after toggling; null text
                            // gives position 0.
                            Element.CursorPosition = Element.Text?.Length ?? 0;
                        }

                        // Consuming the tap keeps the EditText from also acting on it.
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        private void EditText_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (ExtendedElement!.Button == ExtendedEntry.ExtendedEntryButton.Clear ||
                ExtendedElement.Button == ExtendedEntry.ExtendedEntryButton.ShowPassword)
            {
                // The icon shows only while there is text. Empty or null text removes all four
                // compound drawables.
                if (e.Text != null && e.Text.Any())
                {
                    UpdateButtonIcon();
                }
                else
                {
                    Control!.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, 0, 0);
                }
            }
        }

        public void UpdateButtonIcon()
        {
            // Clear uses a drawable resource. ShowPassword renders a font glyph at 14 dp in the
            // element's TintColor, and the glyph follows IsPassword. The font image is loaded by
            // blocking on .Result in the calling thread.
            if (ExtendedElement!.Button == ExtendedEntry.ExtendedEntryButton.Clear)
            {
                Control!.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_edittext_clear, 0);
            }
            else if (ExtendedElement.Button == ExtendedEntry.ExtendedEntryButton.ShowPassword)
            {
                Control!.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, new BitmapDrawable(
                    new FontImageSourceHandler().LoadImageAsync(new FontImageSource
                    {
                        FontFamily = Seldenor.Fonts.Fonts.XamarinForms.FA5_Android,
                        Size = AndroidExtensions.DpToPx(14, Context),
                        Color = ExtendedElement.TintColor,
                        Glyph = Element.IsPassword ? "\uF06E" : "\uF070"
                    }, Context).Result), null);
            }
        }

        private void EditText_FocusChange(object? sender, FocusChangeEventArgs e)
        {
            // Copies native focus into the element's IsFocused property.
            ExtendedElement!.SetIsFocusedProperty(e.HasFocus);
        }

        private void EditText_EditorAction(object? sender, TextView.EditorActionEventArgs e)
        {
            if (ExtendedElement == null)
            {
                return;
            }

            // Next and Done both raise Completed and consume the action. Other IME actions keep
            // their default handling.
            if (e.ActionId == ImeAction.Next || e.ActionId == ImeAction.Done)
            {
                ExtendedElement.RaiseCompleted();
                e.Handled = true;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only what OnElementChanged subscribed, then clears the flag so a second
            // Dispose skips this block.
            if (_isListeningAlready)
            {
                if (ExtendedElement != null)
                {
                    ExtendedElement.ForceUnfocusRequested -= Element_ForceUnfocusRequested;
                }
                
                _isListeningAlready = false;

                _defaultBackground = null;

                Control.TextChanged -= EditText_TextChanged;
                Control.FocusChange -= EditText_FocusChange;
                Control.Touch -= EditText_Touch;
                Control.EditorAction -= EditText_EditorAction;
            }

            base.Dispose(disposing);
        }

        private void SetupReturnButton()
        {
            if (ExtendedElement == null)
                return;

            // Maps the element's ReturnKeyType to ImeOptions. Any value other than Next or Done
            // becomes Unspecified.
            switch (ExtendedElement.ReturnKeyType)
            {
                case ExtendedEntry.ReturnKeyTypes.Next:
                    Control!.ImeOptions = ImeAction.Next;

                    break;

                case ExtendedEntry.ReturnKeyTypes.Done:
                    Control!.ImeOptions = ImeAction.Done;

                    break;

                default:
                    Control!.ImeOptions = ImeAction.Unspecified;

                    break;
            }
        }

        /// <summary>
        /// Clears native focus, hides the keyboard and sets IsFocused to false directly on the
        /// element.
        /// </summary>
        private void Element_ForceUnfocusRequested(object? sender, EventArgs e)
        {
            Control.ClearFocus();
            Control.HideKeyboard();
            ExtendedElement!.SetIsFocusedProperty(false);
        }
    }
}
