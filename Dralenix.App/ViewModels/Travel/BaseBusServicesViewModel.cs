using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// The region's bus services, filtered by the search text.
    /// </summary>
    public class BaseBusServicesViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<BusServiceItemViewModel> _Items;
        private bool _IsRefreshing;
        private string _SearchString;
        private DateTime _Date = DateTime.Today;
        private bool _IsPushNotificationsEnabled;

        public ObservableCollection<BusServiceItemViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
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
        /// True when the user can subscribe to service notifications (not for guests).
        /// </summary>
        public bool IsPushNotificationsEnabled
        {
            get => _IsPushNotificationsEnabled;
            set
            {
                _IsPushNotificationsEnabled = value;
                RaisePropertyChanged(() => IsPushNotificationsEnabled);
            }
        }

        /// <summary>
        /// The day the services are listed for.
        /// </summary>
        public DateTime Date
        {
            get => _Date;
            set
            {
                _Date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// The services whose name or description holds the search text, case ignored.
        /// </summary>
        public ObservableCollection<BusServiceItemViewModel> FilteredItems
        {
            get
            {
                if (_Items == null)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(_SearchString))
                {
                    return _Items;
                }

                var search = _SearchString.Trim().ToLower();
                return new ObservableCollection<BusServiceItemViewModel>(_Items.Where(x =>
                    (x.Name ?? "").ToLower().Contains(search) || (x.Description ?? "").ToLower().Contains(search)));
            }
        }

        #endregion Data Context

        /// <summary>
        /// Searches for the given text; an empty text clears the search.
        /// </summary>
        public ICommand SearchCommand => new Command<string>(text => SearchString = text);
    }
}
