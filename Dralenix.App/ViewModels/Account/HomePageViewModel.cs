/*
 * Holds what the home page binds to: the menu rows handed to the constructor, the saved region and
 * the current tickets, and each setter raises its own change notice. Construction copies the menu
 * list into an observable collection and switches the inherited loading flag on, so the page
 * starts in its loading state. Region and Tickets stay null until something sets them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Tickets;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The home page: the saved region, the menu and the tickets usable right now.
    /// </summary>
    public class HomePageViewModel : BaseViewModelExtendable
    {
        public HomePageViewModel(List<MasterDetailPageMenuItem> menuItems)
        {
            // A null list makes this constructor throw, and adding to the passed list afterwards
            // does not change MenuItems.
            MenuItems = new ObservableCollection<MasterDetailPageMenuItem>(menuItems);
            IsLoading = true;
        }

        #region Data Context

        private RegionModel _Region;
        private ObservableCollection<MasterDetailPageMenuItem> _MenuItems;
        private ObservableCollection<TicketPurchasedViewModel> _Tickets;

        public RegionModel Region
        {
            get => _Region;
            set
            {
                _Region = value;
                RaisePropertyChanged(() => Region);
            }
        }

        public ObservableCollection<MasterDetailPageMenuItem> MenuItems
        {
            get => _MenuItems;
            set
            {
                _MenuItems = value;
                RaisePropertyChanged(() => MenuItems);
            }
        }

        /// <summary>
        /// The active tickets and the trips running now, shown above the menu.
        /// </summary>
        public ObservableCollection<TicketPurchasedViewModel> Tickets
        {
            get => _Tickets;
            set
            {
                _Tickets = value;
                RaisePropertyChanged(() => Tickets);
            }
        }

        #endregion Data Context
    }
}
