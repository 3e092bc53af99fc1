using System.Collections.Generic;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// The fare picker of one ticket.
    /// </summary>
    public class TicketDetailViewModel : BaseViewModelExtendable
    {
        public TicketDetailViewModel(TicketViewModel ticket)
        {
            Details = ticket;
            Fares = ticket.Fares ?? new List<TicketViewModel>();
        }

        #region Data Context

        private bool _TermsOpen;

        /// <summary>
        /// The ticket itself: image, name, content, dates and terms.
        /// </summary>
        public TicketViewModel Details { get; }

        public List<TicketViewModel> Fares { get; }

        /// <summary>
        /// True while the terms are expanded.
        /// </summary>
        public bool TermsOpen
        {
            get => _TermsOpen;
            set
            {
                _TermsOpen = value;
                RaisePropertyChanged(() => TermsOpen);
            }
        }

        #endregion Data Context
    }
}
