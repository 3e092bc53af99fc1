/*
 * Reuses the registration view model unchanged under its own type and adds no members.
 */
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.ViewModels.Account;

namespace FenleNor.PassengerApp.Views.Components
{
    public class EnsureProfileComponentViewModel : RegisterViewModel
    {
        /// <summary>
        /// The optional flags default to unsaved and to the app having a profile image.
        /// </summary>
        public EnsureProfileComponentViewModel(UserModel user, bool isSaved = false, bool appHasProfileImage = true)
            : base(user, isSaved, appHasProfileImage)
        {
        }
    }
}
