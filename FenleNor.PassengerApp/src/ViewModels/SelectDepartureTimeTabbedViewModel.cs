/*
 * View model with no members of its own, so all its behaviour comes from BaseViewModelExtendable.
 */
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    public class SelectDepartureTimeTabbedViewModel : BaseViewModelExtendable
    {
        public SelectDepartureTimeTabbedViewModel()
        {
            
        }
    }
}
