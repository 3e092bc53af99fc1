namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Valid when the entry is not empty.
    /// </summary>
    public class RequiredValidatorBehavior : EntryValidatorBehavior
    {
        protected override bool Check(string text)
        {
            return !string.IsNullOrWhiteSpace(text);
        }
    }
}
