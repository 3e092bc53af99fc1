/*
 * Holds a bindable list of destination items and a selected destination, and maps API destination
 * models into those items.
 */
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class DestinationViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private DestinationItemViewModel _Selected = null;
        private ObservableCollection<DestinationItemViewModel> _Items = null;

        public DestinationItemViewModel Selected
        {
            get => _Selected;
            set
            {
                _Selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }

        public ObservableCollection<DestinationItemViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        #endregion Data Context

        /// <summary>
        /// Lazy: each enumeration creates new item instances, so results should be materialised
        /// once before binding. Id is cast to int. The remaining fields are copied as they are.
        /// </summary>
        internal static IEnumerable<DestinationItemViewModel> List(IEnumerable<DestinationModel> items)
        {
            foreach (var item in items)
                yield return new DestinationItemViewModel()
                {
                    Id = (int)item.Id,
                    Name = item.Name,
                    Address = item.Address,
                    PhoneNumber = item.PhoneNumber,
                    Postcode = item.Postcode,
                    Town = item.Town,
                    Description = item.Description,
                    Image = item.Image
                };
        }
    }
}
