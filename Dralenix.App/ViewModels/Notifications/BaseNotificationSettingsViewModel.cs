/*
 * Supplies the state and commands for a notification-subscription screen; a derived class provides
 * the data loading and the subscription calls. Items and MyItems hold the flat lists, and
 * GroupedItems and GroupedMyItems rebuild headed groups from them on every read. Each list setter
 * also announces its grouped view, so a page bound to the groups refreshes when a new list is
 * assigned. The commands only forward to the abstract methods.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dralenix.App.Services.Models.ApiV2.Response;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Notifications
{
    /// <summary>
    /// A headed group of subscriptions.
    /// </summary>
    public class SubscriptionGroup : ObservableCollection<SubscriptionItem>
    {
        /// <summary>
        /// Copies the items into the new collection, so later changes to the source sequence do not
        /// reach the group.
        /// </summary>
        public SubscriptionGroup(string heading, System.Collections.Generic.IEnumerable<SubscriptionItem> items)
            : base(items)
        {
            Heading = heading;
        }

        public string Heading { get; }
    }

    /// <summary>
    /// The notification settings: every group the user can subscribe to (Items) and the ones
    /// they are subscribed to (MyItems), each also grouped by kind. The app does the API calls.
    /// </summary>
    public abstract class BaseNotificationSettingsViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<SubscriptionItem> _Items;
        private ObservableCollection<SubscriptionItem> _MyItems;
        private bool _IsRefreshing;

        public ObservableCollection<SubscriptionItem> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
                // GroupedItems is computed from _Items, so it is announced here as well. Adding to
                // the existing collection does not announce it, so assign a new collection to
                // regroup.
                RaisePropertyChanged(() => GroupedItems);
            }
        }

        public ObservableCollection<SubscriptionItem> MyItems
        {
            get => _MyItems;
            set
            {
                _MyItems = value;
                RaisePropertyChanged(() => MyItems);
                // Announces GroupedMyItems for the same reason as in the Items setter.
                RaisePropertyChanged(() => GroupedMyItems);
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
        /// Items grouped by kind (general, services, regions...), in the order first met.
        /// </summary>
        public ObservableCollection<SubscriptionGroup> GroupedItems => Group(_Items);

        /// <summary>
        /// MyItems grouped by kind.
        /// </summary>
        public ObservableCollection<SubscriptionGroup> GroupedMyItems => Group(_MyItems);

        #endregion Data Context

        #region Commands

        /// <summary>
        /// Each read builds a new command. The refresh commands pass force as true, while a direct
        /// call defaults it to false.
        /// </summary>
        public ICommand GetSubsCommand => new Command(() => GetSubsAsync(true));

        public ICommand GetMySubsCommand => new Command(() => GetMySubsAsync(true));

        public ICommand OpenAppSettingsCommand => new Command(() => OpenAppSettingsCommandAsync());

        public ICommand SubscribeCommand => new Command<SubscriptionItem>(item => SubscribeCommandAsync(item));

        public ICommand UnsubscribeCommand => new Command<SubscriptionItem>(item => UnsubscribeCommandAsync(item));

        public ICommand ToggleSubscribeCommand => new Command<SubscriptionItem>(item => ToggleSubscribeCommandAsync(item));

        public abstract void GetSubsAsync(bool force = false);

        public abstract void GetMySubsAsync(bool force = false);

        public abstract void OpenAppSettingsCommandAsync();

        public abstract void SubscribeCommandAsync(SubscriptionItem item);

        public abstract void UnsubscribeCommandAsync(SubscriptionItem item);

        public abstract void ToggleSubscribeCommandAsync(SubscriptionItem item);

        #endregion Commands

        /// <summary>
        /// A null list gives an empty result rather than null, so a page can bind before anything
        /// is loaded.
        /// </summary>
        static ObservableCollection<SubscriptionGroup> Group(ObservableCollection<SubscriptionItem> items)
        {
            if (items == null)
            {
                return new ObservableCollection<SubscriptionGroup>();
            }

            // GroupBy keeps the order in which each Type is first met, and it groups by Type, not
            // by heading. A list with Region items followed by Scheduled items yields two separate
            // groups, both headed "Regions".
            return new ObservableCollection<SubscriptionGroup>(items
                .GroupBy(x => x.Type)
                .Select(g => new SubscriptionGroup(Heading(g.Key), g)));
        }

        static string Heading(AppNotificationActionEnum type)
        {
            switch (type)
            {
                case AppNotificationActionEnum.All_Notifications:
                    return "General";
                case AppNotificationActionEnum.Region:
                case AppNotificationActionEnum.Scheduled:
                    return "Regions";
                case AppNotificationActionEnum.Service:
                case AppNotificationActionEnum.ServiceLiveMap:
                    return "Services";
                // Any other kind is headed by its enum member name.
                default:
                    return type.ToString();
            }
        }
    }
}
