/*
 * Wraps server update records as read-only items and orders them by Date, newest first, in a list
 * that is built once in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// One service update (disruption) and the services it affects.
    /// </summary>
    public class ServiceUpdateViewModel : BaseViewModelExtendable
    {
        public ServiceUpdateViewModel(ServiceUpdateItemModel item)
        {
            Title = item.Title;
            SubTitle = item.SubTitle;
            Description = item.Description;
            // A missing list becomes empty, so views can bind to it without null checks.
            AffectedServices = item.AffectedServices ?? new List<string>();
        }

        public string Title { get; }
        public string SubTitle { get; }

        /// <summary>
        /// The update's text, as HTML.
        /// </summary>
        public string Description { get; }

        public List<string> AffectedServices { get; }
    }

    /// <summary>
    /// The region's service updates, newest first.
    /// </summary>
    public class ServiceUpdatesViewModel : BaseViewModelExtendable
    {
        public ServiceUpdatesViewModel(IEnumerable<ServiceUpdateItemModel> items)
        {
            // Null input gives an empty list, and OrderByDescending is stable, so updates with
            // equal Date keep their input order. Items has no setter and raises no change, so a
            // new set of updates needs a new view model.
            Items = new ObservableCollection<ServiceUpdateViewModel>((items ?? Enumerable.Empty<ServiceUpdateItemModel>())
                .OrderByDescending(x => x.Date)
                .Select(x => new ServiceUpdateViewModel(x)));
        }

        #region Data Context

        public ObservableCollection<ServiceUpdateViewModel> Items { get; }

        #endregion Data Context
    }
}
