namespace Dralenix.App.Models
{
    /// <summary>
    /// A photo the rider chose or took.
    /// </summary>
    public class NewPhotoModel
    {
    }
}
