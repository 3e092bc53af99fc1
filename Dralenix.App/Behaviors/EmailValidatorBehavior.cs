using System.Text.RegularExpressions;

namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Valid when the entry holds an email address (name@domain.tld).
    /// </summary>
    public class EmailValidatorBehavior : EntryValidatorBehavior
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase);

        protected override bool Check(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && EmailRegex.IsMatch(text.Trim());
        }
    }
}
