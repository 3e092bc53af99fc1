namespace Dralenix.App.Core.ViewModels
{
    /// <summary>
    /// A row of a social feed: who posted, what, and the link to the post.
    /// </summary>
    public class ListItemModel
    {
        public string Name { get; set; }
        public string Username { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
        public string SubSubTitle { get; set; }
        public string Url { get; set; }
    }
}
