/*
 * Holds a region list for binding that can be narrowed by a search string and a type tag. It also
 * maps API region models to item view models and fetches the region list trimmed by company
 * configuration. Items is the source list. SearchString and SearchTag narrow it, and FilteredItems
 * derives from all three. Because FilteredItems is recomputed on every read, each of those setters
 * also raises FilteredItems so bound views read it again. GetRegions supplies the models, and the
 * List helpers turn them into items for Items.
 */
using Dralenix.App.Extensions;
using Dralenix.App.Services;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class BaseRegionViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private RegionItemViewModel _Selected = null;
        private ObservableCollection<RegionItemViewModel> _Items = null;

        public RegionItemViewModel Selected
        {
            get => _Selected;
            set
            {
                _Selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }

        public ObservableCollection<RegionItemViewModel> Items
        {
            get => _Items;
            set
            {
                // FilteredItems is derived from _Items, so it is raised here as well.
                _Items = value;
                RaisePropertyChanged(() => Items);
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        string _SearchString { get; set; }

        public string SearchString
        {
            // A null value reads as "", so the filter below can call ToLower on it without a null
            // check.
            get => !string.IsNullOrEmpty(_SearchString) ? _SearchString : "";
            set
            {
                _SearchString = value;
                RaisePropertyChanged(() => SearchString);
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        string _SearchTag { get; set; }

        public string SearchTag
        {
            // Like SearchString, a null tag reads as "", so every type matches when no tag is set.
            get => !string.IsNullOrEmpty(_SearchTag) ? _SearchTag : "";
            set
            {
                _SearchTag = value;
                RaisePropertyChanged(() => SearchTag);
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        /// <summary>
        /// Recomputed on every read. The region stored in settings is placed first.
        /// </summary>
        public ObservableCollection<RegionItemViewModel> FilteredItems
        {
            get
            {
                // When no items are loaded, this returns null rather than an empty collection.
                if (_Items == null)
                {
                    return _Items;
                }

                if (string.IsNullOrEmpty(SearchString) && string.IsNullOrEmpty(SearchTag))
                {
                    // OrderByDescending on a bool puts true first, and the sort is stable, so the
                    // other items keep their loaded order.
                    return _Items.OrderByDescending(x => x.IsSelected).ToObservableCollection();
                }

                try
                {
                    // This is a case-insensitive substring match on both fields, and both must
                    // match. Contains("") is true, so an empty tag or search matches every item.
                    // For example, tag "" and search "nor" keep a region shown as "North East".
                    return _Items
                                .Where(x => x.Type.ToLower().Contains(SearchTag.ToLower()) && x.RegionDisplayName.ToLower().Contains(SearchString.ToLower()))
                                .OrderByDescending(x => x.IsSelected).ToObservableCollection();
                }
                catch (Exception)
                {

                    // If any item has a null Type or RegionDisplayName, ToLower throws, and the
                    // whole list comes back unfiltered and unsorted.
                    return _Items;
                }
            }
        }

        public List<string> Tags
        {
            get
            {
                // Returns each distinct Type in first-seen order. It reads Items directly, so
                // Items must already be set.
                return Items.Select(x => x.Type).Distinct().ToList();

            }
        }

        #endregion Data Context

        /// <summary>
        /// Maps one region to a one-element sequence. Type and ServicesRunBy are not set here, so
        /// they keep their defaults.
        /// </summary>
        internal static IEnumerable<RegionItemViewModel> List(Dralenix.App.Services.Models.Api.Response.TelraVo.RegionModel item)
        {
            yield return new RegionItemViewModel()
            {
                Id = item.Id.ToString(),
                Region = item.Name,
                RegionDisplayName = item.DisplayName,
                Country = item.Country,
                Image = item.Image,
                ImageInverse = item.ImageInverse,
                RailStations = item.RailStations,
                Destinations = item.Destinations,
                ImageMasthead = item.ImageMasthead,
                HasPin = item.HasPin == true,
                CanBookService = item.HasBookableService == true,
                TwitterHandle = item.TwitterHandle
            };
        }

        /// <summary>
        /// The results are produced lazily. Each enumeration creates new item instances, so
        /// materialise them once before binding. RunBy goes to ServicesRunBy.
        /// </summary>
        internal static IEnumerable<RegionItemViewModel> List(IEnumerable<Dralenix.App.Services.Models.Api.Response.TelraVo.RegionModel> items)
        {
            foreach (var item in items)
            {
                yield return new RegionItemViewModel()
                {
                    Id = item.Id.ToString(),
                    Region = item.Name,
                    RegionDisplayName = item.DisplayName,
                    Country = item.Country,
                    Image = item.Image,
                    ImageInverse = item.ImageInverse,
                    RailStations = item.RailStations,
                    Destinations = item.Destinations,
                    ImageMasthead = item.ImageMasthead,
                    HasPin = item.HasPin == true,
                    CanBookService = item.HasBookableService == true,
                    TwitterHandle = item.TwitterHandle,
                    Type = item.Type,
                    ServicesRunBy = item.RunBy?.ToObservableCollection(),
                };
            }
        }

        #region SearchCommand

        /// <summary>
        /// A new Command is built on each read. The query goes to SearchString, which refreshes
        /// FilteredItems.
        /// </summary>
        public ICommand SearchCommand => new Command<string>(async query => await SearchCommandAsync(query));

        private async Task SearchCommandAsync(string query)
        {
            SearchString = query;
        }

        #endregion SearchCommand

        /// <summary>
        /// Applies up to two filters after the API call: first by region type, then by either an
        /// allow list or an ignore list of region names.
        /// </summary>
        public static async Task<RegionResponseModel> GetRegions()
        {
            var regions = await App.Current.TelraVoApiService.GetRegionsAsync();

            //if your company has set RegionTypesToShow then as region filter to those types only
            if (App.Current.CompanyConfiguration.RegionTypesToShow.Any())
            {
                regions.Items = regions.Items.Where(x => App.Current.CompanyConfiguration.RegionTypesToShow.Contains(x.Type)).ToList();
            }

            // RegionsToShow takes precedence, and RegionsToIgnore is used only when RegionsToShow
            // is empty. For example, with types [Bus], show [] and ignore [A], the result is every
            // Bus region except A.
            if (App.Current.CompanyConfiguration.RegionsToShow.Any())
            {
                regions.Items = regions.Items.Where(x => App.Current.CompanyConfiguration.RegionsToShow.Contains(x.Name)).ToList();
            }
            else if (App.Current.CompanyConfiguration.RegionsToIgnore.Any())
            {
                regions.Items = regions.Items.Where(x => !App.Current.CompanyConfiguration.RegionsToIgnore.Contains(x.Name)).ToList();
            }

            return regions;
        }
    }
}
