/*
 * Holds a vehicle list, a selected vehicle and a detail-visibility flag for binding, and each
 * setter raises a property-changed notification.
 */
using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    public class VehiclesViewModel : BaseViewModelExtendable
    {
        ObservableCollection<Vehicle> _Items;
        Vehicle _Vehicle;
        bool _ShowDetail;
        public VehiclesViewModel()
        {

        }

        public ObservableCollection<Vehicle> Items
        {
            get => _Items;
            // Setters do not compare old and new values, so assigning the same value still raises
            // a change notification.
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public Vehicle Vehicle
        {
            get => _Vehicle;
            set
            {
                _Vehicle = value;
                RaisePropertyChanged(() => Vehicle);
            }
        }

        public bool ShowDetail
        {
            get => _ShowDetail;
                set
            {
                _ShowDetail = value;
                RaisePropertyChanged(() => ShowDetail);
            }
        }
    }
}
