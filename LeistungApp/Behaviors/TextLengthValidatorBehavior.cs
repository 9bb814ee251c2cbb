/*
 * Keeps an InputView's text within MaxLength by dropping the last character whenever a TextChanged
 * event finds the text too long.
 */
using Xamarin.Forms;

namespace LeistungApp.Behaviors
{
    public class TextLengthValidatorBehavior : Behavior<InputView>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (InputView)sender;

            // Setting Text raises TextChanged again, so the trimming repeats until the text fits:
            // with MaxLength 5, pasting seven characters drops one, then another, leaving the
            // first five. Null text is skipped.
            if (entry.Text != null && entry.Text.Length > MaxLength)
            {
                var val = entry.Text;
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }
    }
}
