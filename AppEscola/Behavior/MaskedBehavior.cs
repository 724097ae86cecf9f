/*
 * Formats an Entry's text against a mask while attached. Setting Mask records each non-'X'
 * character with its index. Each TextChanged inserts those literal characters wherever the typed
 * text has reached their position. Text longer than the mask loses its last character instead.
 * Writing the result back to Text runs the handler again on the formatted text.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace App.Escola.Behavior
{
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        private IDictionary<int, char> _positions;

        private string _mask = "";

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;

            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        /// <summary>
        /// A null or empty mask leaves _positions null, which makes the handler skip all
        /// formatting.
        /// </summary>
        private void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var tempDictionary = new Dictionary<int, char>();

            for (var i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                    tempDictionary.Add(i, Mask[i]);
            }

            _positions = tempDictionary;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;

            var text = entry.Text;

            if (string.IsNullOrWhiteSpace(text) || _positions == null)
                return;

            // Trimming and returning here lets the TextChanged raised by this assignment format
            // the shortened text.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }

            // With Mask "(XX)" the positions are {0:'(', 3:')'}. Typing "1" reaches index 0, which
            // holds '1', so '(' is inserted to give "(1". Index 3 is skipped until the text is at
            // least 4 long.
            foreach (var position in _positions)
            {
                if (text.Length >= position.Key + 1)
                {
                    var value = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != value)
                        text = text.Insert(position.Key, value);
                }
            }

            // Only assigning when something changed avoids raising another TextChanged for
            // unchanged text.
            if (entry.Text != text)
                entry.Text = text;
        }
    }
}
