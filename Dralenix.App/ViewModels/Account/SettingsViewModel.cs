/*
 * Holds what the settings menus bind to: the menu rows given to the constructor, the profile image
 * address and whether to show it, and each setter raises its own change notice. Unlike the home
 * page model, construction leaves the loading flag as it is. Image and ShowProfileImage stay at
 * null and false until something sets them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The settings menus: the menu rows and the profile header.
    /// </summary>
    public class SettingsViewModel : BaseViewModelExtendable
    {
        public SettingsViewModel(List<MasterDetailPageMenuItem> menuItems)
        {
            // The passed list is copied into a new collection, and a null list throws here.
            MenuItems = new ObservableCollection<MasterDetailPageMenuItem>(menuItems);
        }

        #region Data Context

        private ObservableCollection<MasterDetailPageMenuItem> _MenuItems;
        private string _Image;
        private bool _ShowProfileImage;

        public ObservableCollection<MasterDetailPageMenuItem> MenuItems
        {
            get => _MenuItems;
            set
            {
                _MenuItems = value;
                RaisePropertyChanged(() => MenuItems);
            }
        }

        /// <summary>
        /// The profile image address, or "avatar" when the user has none.
        /// </summary>
        public string Image
        {
            get => _Image;
            set
            {
                _Image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public bool ShowProfileImage
        {
            get => _ShowProfileImage;
            set
            {
                _ShowProfileImage = value;
                RaisePropertyChanged(() => ShowProfileImage);
            }
        }

        #endregion Data Context
    }
}
