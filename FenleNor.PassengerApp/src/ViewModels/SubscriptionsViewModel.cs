/*
 * Backs a list of subscriptions. Items is bound for display and raises a change notification when
 * it is replaced, and the command opens a SubscriptionPage for the chosen entry or shows a message
 * when that entry has no date.
 */
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;
using FenleNor.PassengerApp.Views.Subscriptions;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class SubscriptionsViewModel : BaseViewModelExtendable
    {
        ObservableCollection<SubscriptionItemViewModel> _Items;

        /// <summary>
        /// The expression-bodied getter builds a new Command on every read, so each binding that
        /// reads it gets its own instance.
        /// </summary>
        public ICommand ViewSubscriptionCommand =>
                   new Command<SubscriptionItemViewModel>(
                async(SubscriptionItemViewModel sub) => { await ViewSubscriptionCommandAsync(sub); });
        async Task ViewSubscriptionCommandAsync(SubscriptionItemViewModel subscription)
        {
            // The page needs a date value, and without one the message names the subscriber by
            // first name instead.
            if (subscription.Date.HasValue)
            {
                await App.Current.NavigationService.PushAsync(new SubscriptionPage(subscription.UserId, subscription.Date.Value));
            }
            else
            {
                await App.Current.DisplayErrorMessage(AppResources.Notifications, string.Format(AppResources.NoNotificationsForUserStringFormat, subscription.FirstName), "");
            }
        }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged, while adds and removes inside it
        /// are reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<SubscriptionItemViewModel> Items { get => _Items; set { _Items = value; RaisePropertyChanged(() => Items); } }
    }
}
