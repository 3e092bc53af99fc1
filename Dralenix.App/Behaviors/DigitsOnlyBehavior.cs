/*
 * Strips every non-digit from an Entry as it is typed, and counts the text as valid only when at
 * least one digit remains.
 */
using System.Linq;
using Xamarin.Forms;

namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Keeps only digits in the entry (phone numbers); valid once the entry holds at least one digit.
    /// </summary>
    public class DigitsOnlyBehavior : EntryValidatorBehavior
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            // Subscribed before base.OnAttachedTo adds the validation handler, so on each change
            // the text is cleaned before Validate runs.
            bindable.TextChanged += RemoveNonDigits;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= RemoveNonDigits;
            base.OnDetachingFrom(bindable);
        }

        private void RemoveNonDigits(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = e.NewTextValue ?? string.Empty;
            var digits = new string(text.Where(char.IsDigit).ToArray());
            // Writing back only when something was removed stops the TextChanged it raises from
            // looping; for example "07 12-3" becomes "07123".
            if (digits != text)
            {
                entry.Text = digits;
            }
        }

        protected override bool Check(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(char.IsDigit);
        }
    }
}
