using System;
using Xamarin.Forms;

namespace Dralenix.App.Events
{
    /// <summary>
    /// Asks the navigation service to change page: back to the root (ToRoot), or to Page (else
    /// TabbedPage), pushed on the stack or placed right above the root (NavigateAfterGoingToRoot).
    /// </summary>
    public class PageChangeEvent
    {
        public bool ToRoot { get; set; }
        public bool NavigateAfterGoingToRoot { get; set; }
        public Page Page { get; set; }
        public TabbedPage TabbedPage { get; set; }
    }

    /// <summary>
    /// Sent with "UnAuthorised" when the rider's session cannot be used.
    /// </summary>
    public class UserStatusEvent
    {
        public bool Unauthorized { get; set; }
    }

    /// <summary>
    /// The rider chose to go on without a photo.
    /// </summary>
    public class NoPhotoEvent : EventArgs
    {
    }

    /// <summary>
    /// A ticket has been activated.
    /// </summary>
    public class TicketActivationEvent : EventArgs
    {
    }
}
