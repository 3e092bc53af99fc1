using System.Collections.ObjectModel;
using Dralenix.App.ViewModels.Travel;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The user's favourite stops and services; each list is null when there are none.
    /// </summary>
    public class FavouriteViewModel : BaseViewModelExtendable
    {
        #region Data Context

        public ObservableCollection<BusStopModel> BusStops { get; set; }
        public ObservableCollection<BusServiceModel> Services { get; set; }

        #endregion Data Context
    }

    /// <summary>
    /// Favourite stops under a heading.
    /// </summary>
    public class FavouriteGroupedBusStopsViewModel : ObservableCollection<BusStopModel>
    {
        public string Heading { get; set; }
    }

    /// <summary>
    /// Favourite services under a heading.
    /// </summary>
    public class FavouriteGroupedBusServicesViewModel : ObservableCollection<BusServiceModel>
    {
        public string Heading { get; set; }
    }
}
