/*
 * Extends Label with bindable properties for a tap command, a double-tap command, a parameter for
 * each, and a FixAndroidShift flag. The class only stores these values through the
 * bindable-property system and attaches no gesture handling itself, so whatever reads them decides
 * how taps reach the commands. The CLR properties are thin wrappers, so values set through XAML,
 * bindings or styles and values set in code share one store.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Controls
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from stripping any member of this class, including
    /// ones reached only by name through bindings.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// Each property is registered under the nameof its wrapper so bindings find it by that
        /// name; no default is given for the commands and parameters, so they start as null.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ExtendedLabel));

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(ExtendedLabel));

        public static readonly BindableProperty DoubleTapCommandProperty =
            BindableProperty.Create(nameof(DoubleTapCommand), typeof(ICommand), typeof(ExtendedLabel));

        public static readonly BindableProperty DoubleTapCommandParameterProperty =
            BindableProperty.Create(nameof(DoubleTapCommandParameter), typeof(object), typeof(ExtendedLabel));

        /// <summary>
        /// Defaults to false, so the getter's cast to bool always has a boxed bool to unbox.
        /// </summary>
        public static readonly BindableProperty FixAndroidShiftProperty =
            BindableProperty.Create(nameof(FixAndroidShift), typeof(bool), typeof(ExtendedLabel), false);

        /// <summary>
        /// Reading or writing these wrappers goes through GetValue and SetValue, so bindings on the
        /// bindable properties see the same values.
        /// </summary>
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public object TapCommandParameter
        {
            get { return GetValue(TapCommandParameterProperty); }
            set { SetValue(TapCommandParameterProperty, value); }
        }

        public ICommand DoubleTapCommand
        {
            get { return (ICommand)GetValue(DoubleTapCommandProperty); }
            set { SetValue(DoubleTapCommandProperty, value); }
        }

        public object DoubleTapCommandParameter
        {
            get { return GetValue(DoubleTapCommandParameterProperty); }
            set { SetValue(DoubleTapCommandParameterProperty, value); }
        }

        public bool FixAndroidShift
        {
            get { return (bool)GetValue(FixAndroidShiftProperty); }
            set { SetValue(FixAndroidShiftProperty, value); }
        }
    }
}
