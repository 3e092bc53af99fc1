using System.Collections;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Notifications
{
    /// <summary>
    /// The user's notifications. The app loads them, opens the settings and buys the ticket a
    /// notification offers.
    /// </summary>
    public abstract class BaseNotificationsViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private IList _Items;

        /// <summary>
        /// The notifications, newest first.
        /// </summary>
        public IList Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        #endregion Data Context

        #region Commands

        public ICommand GetItemsCommand => new Command(async () => await GetItemsCommandAsync());

        public ICommand NotificationSettingsCommand => new Command(async () => await NotificationSettingsCommandAsync());

        public abstract Task GetItemsCommandAsync();

        public abstract Task NotificationSettingsCommandAsync();

        /// <summary>
        /// Adds one of the fare to the basket.
        /// </summary>
        public abstract Task AddToCart(int fareId);

        #endregion Commands
    }
}
