/*
 * Android renderer for ExtendedLabel that turns native clicks into tap or double-tap commands.
 * OnElementChanged attaches one click handler. That handler schedules a delayed callback on the
 * main looper and records the pending single tap in a token field. A click that comes before the
 * callback runs clears that token, so the callback does nothing.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.OS;
using LeistungApp.Controls;
using LeistungApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedLabel), typeof(ExtendedLabelRenderer))]

namespace LeistungApp.Droid.Renderers
{
    /// <summary>
    /// Runs the label's TapCommand on a click. With a DoubleTapCommand set, a single tap waits for the
    /// double-tap timeout first, and a second click within it runs DoubleTapCommand instead.
    /// </summary>
    public class ExtendedLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Measured in milliseconds. A second click within 300 ms of the first counts as a double
        /// tap.
        /// </summary>
        const int DoubleTapTimeout = 300;

        /// <summary>
        /// Token for the single tap that is waiting to fire, or null when none is pending. The
        /// delayed callback compares by identity, so a callback that a later click has replaced
        /// cannot fire.
        /// </summary>
        private object _pendingTap;

        public ExtendedLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The handler is attached only when the first element arrives, so it is never added
            // twice to the same Control.
            if (e.OldElement == null && Control != null)
            {
                Control.Click += Control_Click;
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            var label = (ExtendedLabel)Element;
            if (label.DoubleTapCommand == null)
            {
                Execute(label.TapCommand, label.TapCommandParameter);
            }
            else if (_pendingTap != null)
            {
                _pendingTap = null;
                Execute(label.DoubleTapCommand, label.DoubleTapCommandParameter);
            }
            else
            {
                // Example: a click at 0 ms stores token A, and a click at 200 ms clears it and
                // runs the double tap. At 300 ms the callback finds null instead of A and does
                // nothing.
                var tap = _pendingTap = new object();
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    if (_pendingTap == tap)
                    {
                        _pendingTap = null;
                        Execute(label.TapCommand, label.TapCommandParameter);
                    }
                }, DoubleTapTimeout);
            }
        }

        private static void Execute(ICommand command, object parameter)
        {
            // A null command, or one whose CanExecute rejects the parameter, is skipped without
            // any error.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
