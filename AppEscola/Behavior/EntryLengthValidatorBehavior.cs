/*
 * Caps an Entry's text length while attached by handling TextChanged; when the text exceeds
 * MaxLength only its final character is dropped, and writing Text raises TextChanged again, so
 * text several characters too long is trimmed one character per event until it fits.
 */
using Xamarin.Forms;

namespace App.Escola.Behavior
{
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // if the lenght is greater than the MaxLength, then remove the last character
            if (entry.Text?.Length > MaxLength)
            {
                var val = entry.Text;
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }
    }
}
