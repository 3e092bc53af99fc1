using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Tickets.v2
{
    /// <summary>
    /// An activated ticket as shown on the ticket page: the barcode, the time left and the
    /// countdown to the next barcode refresh.
    /// </summary>
    public class MyTicketViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private TicketItem _Ticket;
        private int? _TripTicketID;
        private string _Barcode;
        private bool _IsRefreshTicket;
        private bool _IsRefreshing;
        private bool _ShowProfileImage;
        private int _Days;
        private int _Hours;
        private int _Minutes;
        private int _Seconds;
        private string _Refresh;
        private bool _HasError;
        private WordOfTheDayItem _Error;

        /// <summary>
        /// The ticket; setting it also shows its barcode.
        /// </summary>
        public TicketItem Ticket
        {
            get => _Ticket;
            set
            {
                _Ticket = value;
                RaisePropertyChanged(() => Ticket);
                Barcode = value?.Barcode?.Base64?.Uri;
            }
        }

        /// <summary>
        /// The trip shown, for a multi-trip ticket.
        /// </summary>
        public int? TripTicketID
        {
            get => _TripTicketID;
            set
            {
                _TripTicketID = value;
                RaisePropertyChanged(() => TripTicketID);
            }
        }

        /// <summary>
        /// The barcode image as a data URI.
        /// </summary>
        public string Barcode
        {
            get => _Barcode;
            set
            {
                _Barcode = value;
                RaisePropertyChanged(() => Barcode);
            }
        }

        /// <summary>
        /// True when the barcode is refreshed before the ticket expires.
        /// </summary>
        public bool IsRefreshTicket
        {
            get => _IsRefreshTicket;
            set
            {
                _IsRefreshTicket = value;
                RaisePropertyChanged(() => IsRefreshTicket);
            }
        }

        public bool IsRefreshing
        {
            get => _IsRefreshing;
            set
            {
                _IsRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public bool ShowProfileImage
        {
            get => _ShowProfileImage;
            set
            {
                _ShowProfileImage = value;
                RaisePropertyChanged(() => ShowProfileImage);
            }
        }

        public int Days
        {
            get => _Days;
            set
            {
                _Days = value;
                RaisePropertyChanged(() => Days);
            }
        }

        public int Hours
        {
            get => _Hours;
            set
            {
                _Hours = value;
                RaisePropertyChanged(() => Hours);
            }
        }

        public int Minutes
        {
            get => _Minutes;
            set
            {
                _Minutes = value;
                RaisePropertyChanged(() => Minutes);
            }
        }

        public int Seconds
        {
            get => _Seconds;
            set
            {
                _Seconds = value;
                RaisePropertyChanged(() => Seconds);
            }
        }

        /// <summary>
        /// The seconds until the barcode refreshes.
        /// </summary>
        public string Refresh
        {
            get => _Refresh;
            set
            {
                _Refresh = value;
                RaisePropertyChanged(() => Refresh);
            }
        }

        public bool HasError
        {
            get => _HasError;
            set
            {
                _HasError = value;
                RaisePropertyChanged(() => HasError);
            }
        }

        /// <summary>
        /// The message shown when the ticket could not be refreshed.
        /// </summary>
        public WordOfTheDayItem Error
        {
            get => _Error;
            set
            {
                _Error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        #endregion Data Context
    }
}
