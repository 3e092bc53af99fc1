/*
 * Holds the state of a journey-choosing modal: a Direction string and an ObservableCollection of
 * JourneyPatternIndex entries. Each setter stores the value and then raises a property change, so
 * bound views refresh when either value is replaced. Edits to entries inside Items rely on the
 * collection's own notifications.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    using Dralenix.App.Services.Models.Api.Response.TelraVo;
    using Dralenix.App.ViewModels;
    using System.Collections.ObjectModel;

    class ChooseJourneyModalViewModel : BaseViewModelExtendable
    {
        #region Fields

        private string _Direction;
        private ObservableCollection<JourneyPatternIndex> _Items;

        #endregion

        #region Public Properties

        public string Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                _Direction = value;
                RaisePropertyChanged(() => Direction);
            }
        }

        public ObservableCollection<JourneyPatternIndex> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        #endregion
    }
}
