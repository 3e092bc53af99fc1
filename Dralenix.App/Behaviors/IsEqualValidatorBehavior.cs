/*
 * Marks an Entry valid when its text matches another entry's, re-checking when either entry's text
 * changes or the compared entry is swapped.
 */
using Xamarin.Forms;

namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Valid when the entry's text equals the text of <see cref="CompareToEntry"/> (password confirmation).
    /// </summary>
    public class IsEqualValidatorBehavior : EntryValidatorBehavior
    {
        public static readonly BindableProperty CompareToEntryProperty =
            BindableProperty.Create(nameof(CompareToEntry), typeof(Entry), typeof(IsEqualValidatorBehavior), null,
                propertyChanged: OnCompareToEntryChanged);

        /// <summary>
        /// The entry whose text this one must match.
        /// </summary>
        public Entry CompareToEntry
        {
            get => (Entry)GetValue(CompareToEntryProperty);
            set => SetValue(CompareToEntryProperty, value);
        }

        protected override bool Check(string text)
        {
            // Null and empty count as equal, so two untouched entries (null and "") are valid.
            return (text ?? string.Empty) == (CompareToEntry?.Text ?? string.Empty);
        }

        private static void OnCompareToEntryChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (IsEqualValidatorBehavior)bindable;
            // The previous entry is unhooked so its edits stop re-validating this one.
            if (oldValue is Entry oldEntry)
            {
                oldEntry.TextChanged -= behavior.CompareToEntry_TextChanged;
            }
            if (newValue is Entry newEntry)
            {
                newEntry.TextChanged += behavior.CompareToEntry_TextChanged;
            }
            // Re-checked at once against the new entry, or against nothing when it was cleared;
            // with no entry, only empty text is valid.
            behavior.Validate();
        }

        private void CompareToEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }
    }
}
