// Stand-in for Android.Views (+ .Autofill, .InputMethods) of Mono.Android: views raise their events when
// the device acts on them (DispatchTouchEvent, RequestFocus, PerformClick); nothing is drawn. One window,
// so one view has the focus at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        static View? s_focused;
        string[]? _autofillHints;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable? Background { get; set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;

        /// <summary>Views of this device are in no window.</summary>
        public IBinder? WindowToken => null;

        public bool IsFocused => s_focused == this;

        public ImportantForAutofill ImportantForAutofill { get; set; }

        public event EventHandler<FocusChangeEventArgs>? FocusChange;
        public event EventHandler<TouchEventArgs>? Touch;
        public event EventHandler? Click;

        public void Layout(int l, int t, int r, int b)
        {
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
        }

        /// <summary>Asks for a redraw; this device draws nothing.</summary>
        public void Invalidate()
        {
        }

        public bool RequestFocus()
        {
            if (s_focused != this)
            {
                var previous = s_focused;
                s_focused = this;
                previous?.FocusChange?.Invoke(previous, new FocusChangeEventArgs(false));
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }

            return true;
        }

        public void ClearFocus()
        {
            if (s_focused == this)
            {
                s_focused = null;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        /// <summary>The device's touch: true if a Touch handler consumed it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch == null)
            {
                return false;
            }

            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }

        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }

            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetAutofillHints(params string[]? autofillHints)
        {
            _autofillHints = autofillHints;
            Autofill.AutofillManager.Track(this);
        }

        internal string[]? GetAutofillHints() => _autofillHints;

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent? e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent? Event { get; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _x;

        MotionEvent(MotionEventActions action, float x)
        {
            Action = action;
            _x = x;
        }

        public MotionEventActions Action { get; }

        /// <summary>Relative to the view the event is dispatched to.</summary>
        public float GetX() => _x;

        /// <summary>The device's touches carry only what its views read: the action and x.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y) =>
            new MotionEvent(action, x);
    }

    public enum ImportantForAutofill
    {
        Auto = 0,
        Yes = 1,
        No = 2,
    }
}

namespace Android.Views.Autofill
{
    /// <summary>The device's autofill service writes what it would offer to save to the device log.</summary>
    public sealed class AutofillManager : Java.Lang.Object
    {
        static readonly List<WeakReference<View>> s_fields = new List<WeakReference<View>>();

        AutofillManager()
        {
        }

        /// <summary>Ends the autofill session: the service offers to save the hinted fields that hold text.</summary>
        public void Commit()
        {
            string[] saved;
            lock (s_fields)
            {
                saved = s_fields.Select(w => w.TryGetTarget(out var v) ? v : null)
                                .Where(v => v != null && v.ImportantForAutofill != ImportantForAutofill.No
                                            && v.GetAutofillHints() != null
                                            && !string.IsNullOrEmpty((v as Android.Widget.TextView)?.Text))
                                .SelectMany(v => v!.GetAutofillHints()!)
                                .ToArray();
            }

            Android.Util.Log.Info("Autofill", saved.Length > 0 ? "offers to save: " + string.Join(", ", saved) : "nothing to save");
        }

        internal static void Track(View view)
        {
            lock (s_fields)
            {
                s_fields.RemoveAll(w => !w.TryGetTarget(out var v) || v == view);
                s_fields.Add(new WeakReference<View>(view));
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        Next = 5,
        Done = 6,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        InputMethodManager()
        {
        }

        /// <summary>
        /// The device has no on-screen keyboard (the host types into the views), so there is never one to
        /// hide: false.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder? windowToken, HideSoftInputFlags flags) => false;
    }
}
