namespace Dralenix.TicketLogic.Models
{
    /// <summary>
    /// The kinds of ticket.
    /// </summary>
    public enum TicketType
    {
        Single,
        Return,
        Period
    }
}
