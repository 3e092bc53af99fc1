namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// A friend or family member linked to the account, who can be gifted tickets.
    /// </summary>
    public class Friend
    {
        /// <summary>
        /// The id of the link between the user and the friend; used to remove it.
        /// </summary>
        public int FriendId { get; set; }

        /// <summary>
        /// The friend's user id.
        /// </summary>
        public string Id { get; set; }

        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Image { get; set; }
        public bool HasImage { get; set; }

        /// <summary>
        /// The image to show: the friend's own, or the avatar.
        /// </summary>
        public string DisplayImage => HasImage ? Image : "avatar";
    }
}
