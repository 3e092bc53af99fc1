/*
 * Supplies the bus services view model, adding nothing to the inherited BaseBusServicesViewModel.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    public class BusServicesViewModel : Dralenix.App.ViewModels.Travel.BaseBusServicesViewModel
    {
    }
}
