/*
 * Holds a modal's title, message and button text, with no change notification.
 */
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    class GenericTextModalViewModel : BaseViewModelExtendable
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Button { get; set; }
    }
}
