using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Tickets;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The tickets on sale, filtered by the search text, optionally with each fare as its own
    /// item. The app loads them in GetTickets_CommandAsync and hands them to SetTicketsValues.
    /// </summary>
    public abstract class BasquameNoViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// The filter text shown when no tag is chosen.
        /// </summary>
        public const string AllFilter = "All";

        #region Data Context

        private ObservableCollection<TicketViewModel> _Items = new ObservableCollection<TicketViewModel>();
        private bool _IsRefreshing;
        private bool _IsAddingToCart;
        private bool _HasBuspass;
        private bool _HasSplitFares;
        private int _GroupId;
        private string _Region;
        private string _Tag;
        private string _SearchString;
        private bool _ShowTerms;
        private string _Terms;

        /// <summary>
        /// The tickets as loaded, before search and fare splitting.
        /// </summary>
        public ObservableCollection<TicketViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
                RaisePropertyChanged(() => CanSplitFares);
                RaisePropertyChanged(() => FilteredItems);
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

        /// <summary>
        /// True while a ticket is being added to the basket.
        /// </summary>
        public bool IsAddingToCart
        {
            get => _IsAddingToCart;
            set
            {
                _IsAddingToCart = value;
                RaisePropertyChanged(() => IsAddingToCart);
            }
        }

        public bool HasBuspass
        {
            get => _HasBuspass;
            set
            {
                _HasBuspass = value;
                RaisePropertyChanged(() => HasBuspass);
            }
        }

        /// <summary>
        /// The group whose tickets are listed; 0 for the public tickets.
        /// </summary>
        public int GroupId
        {
            get => _GroupId;
            set
            {
                _GroupId = value;
                RaisePropertyChanged(() => GroupId);
            }
        }

        /// <summary>
        /// The region name the tickets are for.
        /// </summary>
        public string Region
        {
            get => _Region;
            set
            {
                _Region = value;
                RaisePropertyChanged(() => Region);
            }
        }

        /// <summary>
        /// The tag the tickets are filtered by; empty for all.
        /// </summary>
        public string Tag
        {
            get => _Tag;
            set
            {
                _Tag = value;
                RaisePropertyChanged(() => Tag);
                RaisePropertyChanged(() => FilterText);
            }
        }

        /// <summary>
        /// The chosen tag, or "All".
        /// </summary>
        public string FilterText => string.IsNullOrEmpty(_Tag) ? AllFilter : _Tag;

        public string SearchString
        {
            get => _SearchString;
            set
            {
                _SearchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        /// <summary>
        /// True when some ticket has more than one fare, so the fares can be listed apart.
        /// </summary>
        public bool CanSplitFares => _Items != null && _Items.Any(x => x.Fares != null && x.Fares.Count > 1);

        /// <summary>
        /// True to list each fare as its own item, with its price.
        /// </summary>
        public bool HasSplitFares
        {
            get => _HasSplitFares;
            set
            {
                _HasSplitFares = value;
                RaisePropertyChanged(() => HasSplitFares);
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        /// <summary>
        /// The tickets (or, with split fares, the fares) whose name holds the search text, case
        /// ignored.
        /// </summary>
        public ObservableCollection<TicketViewModel> FilteredItems
        {
            get
            {
                IEnumerable<TicketViewModel> items = _Items ?? new ObservableCollection<TicketViewModel>();

                if (HasSplitFares)
                {
                    items = items.SelectMany(x => x.SplitFares());
                }

                if (!string.IsNullOrWhiteSpace(_SearchString))
                {
                    var search = _SearchString.Trim().ToLower();
                    items = items.Where(x => (x.Name ?? "").ToLower().Contains(search));
                }

                return new ObservableCollection<TicketViewModel>(items);
            }
        }

        /// <summary>
        /// True while the terms overlay shows.
        /// </summary>
        public bool ShowTerms
        {
            get => _ShowTerms;
            set
            {
                _ShowTerms = value;
                RaisePropertyChanged(() => ShowTerms);
            }
        }

        /// <summary>
        /// The terms shown in the overlay.
        /// </summary>
        public string Terms
        {
            get => _Terms;
            set
            {
                _Terms = value;
                RaisePropertyChanged(() => Terms);
            }
        }

        #endregion Data Context

        #region Commands

        /// <summary>
        /// Searches for the given text; an empty text clears the search.
        /// </summary>
        public ICommand SearchCommand => new Command<string>(text => SearchString = text);

        /// <summary>
        /// Reloads the tickets from the server.
        /// </summary>
        public ICommand GetTickets_Command => new Command(async () => await GetTickets_CommandAsync(true));

        public ICommand ShowTermsCommand => new Command<string>(terms =>
        {
            Terms = terms;
            ShowTerms = true;
        });

        public ICommand HideTermsCommand => new Command(() => ShowTerms = false);

        /// <summary>
        /// Loads the tickets; the app gets them and calls SetTicketsValues.
        /// </summary>
        public abstract Task GetTickets_CommandAsync(bool forceRefresh = false);

        #endregion Commands

        /// <summary>
        /// Shows the loaded tickets and ends the busy state of the first load.
        /// </summary>
        public void SetTicketsValues(TicketsConfigurationModel model)
        {
            Items = new ObservableCollection<TicketViewModel>((model?.Objects ?? new List<TicketItemModel>()).Select(x => new TicketViewModel(x)));

            if (!CanSplitFares)
            {
                HasSplitFares = false;
            }

            IsBusy = false;
        }
    }
}
