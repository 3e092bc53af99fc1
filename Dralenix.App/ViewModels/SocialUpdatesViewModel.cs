/*
 * Maps each feed entry to a list item by copying its name, username, content, image, sub-subtitle
 * and link; a null list gives an empty feed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dralenix.App.Core.ViewModels;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The region's social feed.
    /// </summary>
    public class SocialUpdatesViewModel : BaseViewModelExtendable
    {
        public SocialUpdatesViewModel(List<Tweet> tweets)
        {
            // The mapping runs once, here, in input order, because Items has no setter and is
            // filled only at construction.
            Items = new ObservableCollection<ListItemModel>((tweets ?? new List<Tweet>()).Select(x => new ListItemModel
            {
                Name = x.Name,
                Username = x.Username,
                Content = x.Content,
                Image = x.Image,
                SubSubTitle = x.SubSubTitle,
                Url = x.Url
            }));
        }

        #region Data Context

        public ObservableCollection<ListItemModel> Items { get; }

        #endregion Data Context
    }
}
