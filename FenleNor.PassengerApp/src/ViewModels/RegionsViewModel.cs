/*
 * Adds nothing: region listing, search and filtering all come from BaseRegionViewModel.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    public class RegionsViewModel : BaseRegionViewModel
    {
    }
}
