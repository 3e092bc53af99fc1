using Dralenix.App.Services.Models.Api.Response;

namespace Dralenix.App.ViewModels.Tickets.v2
{
    /// <summary>
    /// The ticket the user is asked to confirm activating.
    /// </summary>
    public class TicketActivationModalViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private DetailModel _Ticket;

        public DetailModel Ticket
        {
            get => _Ticket;
            set
            {
                _Ticket = value;
                RaisePropertyChanged(() => Ticket);
            }
        }

        #endregion Data Context
    }
}
