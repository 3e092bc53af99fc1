namespace Dralenix.App.Clouds
{
    /// <summary>
    /// Cloud store of tickets.
    /// </summary>
    public class TicketCloud
    {
    }

    /// <summary>
    /// Cloud store of purchases.
    /// </summary>
    public class PurchaseCloud
    {
    }

    /// <summary>
    /// Cloud store of notifications.
    /// </summary>
    public class NotificationCloud
    {
    }

    /// <summary>
    /// Cloud store of messages.
    /// </summary>
    public class MCloud
    {
    }
}
