// Stand-in for the dialogs of Android.App / Android.Content (Mono.Android): Dialog, AlertDialog with its
// Builder, TimePickerDialog. The device has no screen: a shown dialog is written to the device log and
// stays in DeviceWindows until it is dismissed; the host reads DeviceWindows.Describe() and presses a
// button, a choice or (time picker) a "HH:mm" time with DeviceWindows.Press(text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;

namespace Android.Content
{
    /// <summary>
    /// Android also defines Neutral = -3. Only Positive and Negative exist here, so no dialog here
    /// can have a neutral button.
    /// </summary>
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>The button (a DialogButtonType) or the index of the chosen item.</summary>
        public int Which { get; }
    }
}

namespace Android.App
{
    /// <summary>Stand-in only: the dialogs shown on the device, oldest first.</summary>
    public static class DeviceWindows
    {
        static readonly List<Dialog> s_shown = new List<Dialog>();

        /// <summary>The text of the shown dialogs, or "" when none is shown.</summary>
        public static string Describe()
        {
            lock (s_shown)
            {
                return string.Join("\n", s_shown.Select(d => d.Describe()));
            }
        }

        /// <summary>
        /// Presses the button or choice whose text is <paramref name="text"/> (case-insensitive) in the
        /// topmost dialog that has one; false if none has.
        /// </summary>
        public static bool Press(string text)
        {
            Dialog[] shown;
            lock (s_shown)
            {
                shown = s_shown.ToArray();
            }

            return Enumerable.Reverse(shown).Any(d => d.Press(text.Trim()));
        }

        internal static void Add(Dialog dialog)
        {
            lock (s_shown)
            {
                if (!s_shown.Contains(dialog))
                {
                    s_shown.Add(dialog);
                }
            }
        }

        internal static bool Remove(Dialog dialog)
        {
            lock (s_shown)
            {
                return s_shown.Remove(dialog);
            }
        }
    }

    public class Dialog : Java.Lang.Object
    {
        /// <summary>
        /// The context is ignored here, while Android's Dialog takes its theme and window from it.
        /// </summary>
        public Dialog(Context context)
        {
        }

        protected string? Title { get; private set; }

        public void SetTitle(string? title) => Title = title;

        public virtual void Show()
        {
            DeviceWindows.Add(this);
            Android.Util.Log.Info("Dialog", Describe().Replace("\n", " | "));
        }

        /// <summary>
        /// Here Dismiss only removes the dialog from the list. Android's Dismiss also hides the
        /// window and calls any dismiss listener.
        /// </summary>
        public virtual void Dismiss() => DeviceWindows.Remove(this);

        protected internal virtual string Describe() => Title ?? string.Empty;

        protected internal virtual bool Press(string text) => false;
    }

    public class AlertDialog : Dialog
    {
        // Shown left to right as Android does: negative, positive.
        static readonly int[] s_buttonOrder = { (int)DialogButtonType.Negative, (int)DialogButtonType.Positive };

        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs>? Handler)> _buttons =
            new Dictionary<int, (string, EventHandler<DialogClickEventArgs>?)>();
        string? _message;
        string[]? _items;
        EventHandler<DialogClickEventArgs>? _itemsHandler;

        protected AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string? message) => _message = message;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs>? handler) =>
            _buttons[whichButton] = (text, handler);

        protected internal override string Describe()
        {
            var lines = new[] { base.Describe(), _message }.Where(l => !string.IsNullOrEmpty(l)).ToList();

            lines.AddRange((_items ?? new string[0]).Select(i => "  - " + i));
            var buttons = s_buttonOrder.Where(_buttons.ContainsKey).Select(b => $"[{_buttons[b].Text}]").ToArray();
            if (buttons.Length > 0)
            {
                lines.Add(string.Join(" ", buttons));
            }

            return string.Join("\n", lines);
        }

        protected internal override bool Press(string text)
        {
            var item = Array.FindIndex(_items ?? new string[0], i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (item >= 0)
            {
                Dismiss();
                _itemsHandler?.Invoke(this, new DialogClickEventArgs(item));
                return true;
            }

            foreach (var which in s_buttonOrder)
            {
                if (_buttons.TryGetValue(which, out var button) && string.Equals(button.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    OnButtonClick(which);
                    return true;
                }
            }

            return false;
        }

        /// <summary>A button press closes the dialog, then tells the button's handler.</summary>
        protected virtual void OnButtonClick(int which)
        {
            Dismiss();
            if (_buttons.TryGetValue(which, out var button))
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs(which));
            }
        }

        public class Builder
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                // One dialog is created up front and reused, so every Show returns the same
                // object. Android's builder makes a new dialog on each create or show.
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string? title)
            {
                _dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string? message)
            {
                _dialog.SetMessage(message);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs>? handler) => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs>? handler) => SetButton(DialogButtonType.Negative, text, handler);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._items = items;
                _dialog._itemsHandler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs>? handler)
            {
                _dialog.SetButton((int)which, text, handler);
                return this;
            }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> _callBack;
        int _hourOfDay;
        int _minute;

        /// <summary>
        /// is24HourView is ignored here, whereas Android uses it to choose a 12- or 24-hour clock.
        /// The two button texts are fixed here, whereas Android takes them from the device
        /// language.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
            : base(context)
        {
            _callBack = callBack;
            SetTime(hourOfDay, minute);
            SetButton((int)DialogButtonType.Positive, "OK", null);
            SetButton((int)DialogButtonType.Negative, "Abbrechen", null);
        }

        /// <summary>A "HH:mm" text turns the picker to that time and presses the positive button.</summary>
        protected internal override bool Press(string text)
        {
            if (DateTime.TryParseExact(text, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            {
                SetTime(time.Hour, time.Minute);
                OnButtonClick((int)DialogButtonType.Positive);
                return true;
            }

            return base.Press(text);
        }

        /// <summary>The picker's time shows as the message.</summary>
        void SetTime(int hourOfDay, int minute)
        {
            _hourOfDay = hourOfDay;
            _minute = minute;
            SetMessage($"{hourOfDay:00}:{minute:00}");
        }

        protected override void OnButtonClick(int which)
        {
            base.OnButtonClick(which);
            if (which == (int)DialogButtonType.Positive)
            {
                _callBack(this, new TimeSetEventArgs(_hourOfDay, _minute));
            }
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}

namespace Android.App
{
    /// <summary>A dialog with a spinner beside its message.</summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        protected internal override string Describe() => "(...) " + base.Describe();
    }
}
