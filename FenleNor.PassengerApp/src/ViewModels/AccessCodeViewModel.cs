/*
 * Backs a page where a passenger enters a region access code and, when required, a first and last
 * name. LoginCommand first checks that a code was entered, then asks the TelraVo API service to
 * verify it for the region. On success it may save the names to the user profile, then stores the
 * region in settings and navigates onward. The region constructor works out RequiresName from the
 * stored user and the region, and CancelCommand pops the current page. IsBusy keeps both commands
 * from running again while an await is pending.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Request;
using Dralenix.App.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class AccessCodeViewModel : BaseViewModelExtendable
    {
        private string _FirstName;
        private string _LastName;

        /// <summary>
        /// Leaves _region unset and always asks for a name.
        /// </summary>
        public AccessCodeViewModel()
        {
            RequiresName = true;
        }

        /// <summary>
        /// A name is required only when a user is stored, that user's first name is empty, and the
        /// region has a bookable service. With no stored user it is false, so the login path never
        /// reads a null user here.
        /// </summary>
        public AccessCodeViewModel(RegionModel r)
        {
            _region = r;

            // If no first name, then presume they also have no last name.
            RequiresName = App.Current.SettingsService.User != null && string.IsNullOrEmpty(App.Current.SettingsService.User.FirstName)
                && _region.HasBookableService == true;
        }

        /// <summary>
        /// The pin check uses its Id, and the final navigation uses its Destinations.
        /// </summary>
        RegionModel _region { get; set; }

        /// <summary>
        /// Decides in LoginCommandAsync whether the entered names are sent as a profile update.
        /// </summary>
        public bool RequiresName { get; set; }

        public string FirstName
        {
            get => _FirstName;
            set
            {
                _FirstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        public string LastName
        {
            get => _LastName;
            set
            {
                _LastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

        string code;
        public string Code
        {
            get => code;
            set
            {
                code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        #region Commands

        /// <summary>
        /// Each read of the property creates a new Command that wraps the async method.
        /// </summary>
        public ICommand LoginCommand => new Command(async r => await LoginCommandAsync());


        public ICommand CancelCommand => new Command(async r => await CancelCommandAsync());


        /// <summary>
        /// IsBusy stops a second tap from popping a page again while the first pop is still
        /// awaited.
        /// </summary>
        private async Task CancelCommandAsync()
        {
            if (!IsBusy)
            {
                IsBusy = true;
                await App.Current.MainPage.Navigation.PopAsync();
                IsBusy = false;
            }
        }

        private async Task LoginCommandAsync()
        {
            // Ignores taps while an earlier attempt is still running.
            if (IsBusy) return;
            // Validation
            if (string.IsNullOrEmpty(code))
            {
                // An empty code shows an alert and returns before IsBusy is set, so the user can
                // retry at once.
                await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.ValidationTitle,
                    Dralenix.App.Resources.ErrorResources.ValidationEnterCodeMessage,
                    "OK");

                return;
            }
            if (!IsBusy)
            {
                IsBusy = true;
                try
                {
                    // A false result means the code was rejected. IsBusy is cleared before the
                    // alert so the user can correct the code and try again.
                    if (!await App.Current.TelraVoApiService.RegionPinAsync(_region.Id, Code))
                    {
                        IsBusy = false;
                        await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.ValidationTitle,
                            Dralenix.App.Resources.ErrorResources.ValidationCodeInvalidMessage, Dralenix.App.Resources.AppResources.OK);

                        return;
                    }

                    // If the region is booking only then they have logged in with an email or phone and need to update the user details
                    // so we can bind their bookings to them.
                    if (RequiresName)
                    {
                        var user = App.Current.SettingsService.User;
                        // Passes the stored date of birth and email back unchanged, so only the
                        // names differ.
                        await App.Current.AuthenticationManager.UpdateUser(new UpdateUserModel
                        {
                            FirstName = this.FirstName,
                            LastName = this.LastName,
                            DateOfBirth = user.DateOfBirth,
                            Email = user.Email
                        });
                    }

                    // Stores a new RegionModel built from _region rather than the instance itself.
                    App.Current.SettingsService.Region = new RegionModel(_region);
                    // If the user has used a deep link to get here, then we want to go to the requested destination, rather than what the pinning settings is.
                    await App.Current.NavigationService.DestinationOrHome(_region.Destinations);

                }
                catch (Exception ex)
                {
                    // A failure in the pin check, the profile update or the navigation ends up
                    // here. IsBusy is reset, and the shared handler shows the error under the
                    // validation title.
                    IsBusy = false;
                    await App.Current.HandleWebException(ex, null, Dralenix.App.Resources.ErrorResources.ValidationTitle);
                }
            }
        }

        #endregion
    }
}
