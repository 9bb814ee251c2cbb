// Stand-in for Android.Widget and Android.Text of Mono.Android: TextView and EditText with their text,
// IME action and compound drawables, raising TextChanged / EditorAction as the device's keyboard would.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char>? text)
        {
            Text = text;
        }

        public IEnumerable<char>? Text { get; }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        // A drawable resource of this device is a 24 dp icon: 48 px at density 2.
        const int ResourceDrawableSize = 48;

        string _text = string.Empty;
        readonly Drawable?[] _compoundDrawables = new Drawable?[4];

        public TextView(Context context) : base(context)
        {
        }

        public string? Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text));
            }
        }

        public ImeAction ImeOptions { get; set; }

        public event EventHandler<TextChangedEventArgs>? TextChanged;
        public event EventHandler<EditorActionEventArgs>? EditorAction;

        /// <summary>The device's keyboard action key (Next, Done) pressed in this view.</summary>
        public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode));

        /// <summary>Left, top, right, bottom (left to right layout: start is left).</summary>
        public Drawable?[] GetCompoundDrawables() => (Drawable?[])_compoundDrawables.Clone();

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) =>
            SetCompoundDrawablesRelativeWithIntrinsicBounds(FromResource(start), FromResource(top), FromResource(end), FromResource(bottom));

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable? start, Drawable? top, Drawable? end, Drawable? bottom)
        {
            var drawables = new[] { start, top, end, bottom };
            for (var i = 0; i < drawables.Length; i++)
            {
                if (drawables[i] is Drawable drawable)
                {
                    drawable.Bounds = new Rect(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);
                }

                _compoundDrawables[i] = drawables[i];
            }
        }

        static Drawable? FromResource(int id) => id == 0 ? null : new Drawable(ResourceDrawableSize, ResourceDrawableSize);

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        /// <summary>An edit field is 600 x 96 px and has the platform's underline as background.</summary>
        public EditText(Context context) : base(context)
        {
            Background = new Drawable(0, 0);
            Layout(0, 0, 600, 96);
        }
    }
}
