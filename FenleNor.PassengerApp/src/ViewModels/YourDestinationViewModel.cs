/*
 * Holds a bindable list of destination items and maps a single destination model into a one-item
 * sequence for it. The List helper is lazy: each enumeration builds a new
 * DestinationItemViewModel, so the result should be materialised once before it is assigned to
 * Items.
 */
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FenleNor.PassengerApp.ViewModels
{
    public class YourDestinationViewModel : BaseViewModelExtendable
    {
        private ObservableCollection<DestinationItemViewModel> _Items = null;

        public ObservableCollection<DestinationItemViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Id is cast to int, and the other fields are copied as they are. ItemSelected keeps its
        /// default of false.
        /// </summary>
        internal static IEnumerable<DestinationItemViewModel> List(DestinationModel item)
        {
            yield return new DestinationItemViewModel()
            {
                Id = (int)item.Id,
                Name = item.Name,
                Address = item.Address,
                Town = item.Town,
                Postcode = item.Postcode,
                PhoneNumber = item.PhoneNumber,
                Description = item.Description,
                Image = item.Image
            };
        }
    }
}
