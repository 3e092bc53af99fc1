/*
 * Event arguments that carry a single TicketViewModel to handlers.
 */
using System;
using Dralenix.App.ViewModels.Tickets;


namespace FenleNor.PassengerApp.Views.Tickets {
    public class SelectTicketDetailEventArgs : EventArgs {
        /// <summary>
        /// Stays null unless assigned.
        /// </summary>
        public TicketViewModel SelectedItem {
            get;set;
        }
    }
}
