using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.ViewModels.Tickets;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// Friends and family. The commands send messages from "FriendsViewModel" that the page
    /// answers with the API calls: FriendsRefresh, FriendDeleted (friend id), FriendAdded (friend)
    /// and TicketGifted (ticket code and friend).
    /// </summary>
    public class FriendsViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<Friend> _Items;
        private ObservableFriend _NewFriend;
        private TicketPurchasedViewModel _Ticket;

        public ObservableCollection<Friend> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// The friend being added through the form.
        /// </summary>
        public ObservableFriend NewFriend
        {
            get => _NewFriend;
            set
            {
                _NewFriend = value;
                RaisePropertyChanged(() => NewFriend);
            }
        }

        /// <summary>
        /// The ticket to gift; when set the page is in gift mode and each friend can be selected.
        /// </summary>
        public TicketPurchasedViewModel Ticket
        {
            get => _Ticket;
            set
            {
                _Ticket = value;
                RaisePropertyChanged(() => Ticket);
            }
        }

        #endregion Data Context

        #region Commands

        public ICommand GetFriends_Command => new Command(() => MessagingCenter.Send("FriendsViewModel", "FriendsRefresh"));

        public ICommand Delete_Command => new Command<Friend>(friend => MessagingCenter.Send("FriendsViewModel", "FriendDeleted", friend.FriendId));

        /// <summary>
        /// Gifts the ticket to the chosen friend.
        /// </summary>
        public ICommand Select_Command => new Command<Friend>(friend =>
        {
            if (Ticket != null)
            {
                MessagingCenter.Send("FriendsViewModel", "TicketGifted", new Tuple<string, Friend>(Ticket.TicketCode, friend));
            }
        });

        public Task AddCommanddAsync(Friend friend)
        {
            MessagingCenter.Send("FriendsViewModel", "FriendAdded", friend);
            return Task.CompletedTask;
        }

        #endregion Commands
    }
}
