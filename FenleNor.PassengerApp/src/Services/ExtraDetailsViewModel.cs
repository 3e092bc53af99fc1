/*
 * View models for the extra registration pages pushed by ExtraDetailsService. Each page view model
 * copies its bound properties into a model and checks IsValid. When the check passes, it calls
 * SaveDataAndProceed, which broadcasts the model to the service's Save subscriber and then pops to
 * the next page. SaveExtraDetailsViewModel backs the last page: it sends the combined details
 * saved in settings to the server and then closes the modal flow. No property is shared between
 * these view models; they communicate only through MessagingCenter, SettingsService.ExtraDetails
 * and the modal navigation stack.
 */
using Dralenix.App.ViewModels;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response;
using FenleNor.PassengerApp.Views.Registration;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Services
{
    /// <summary>
    /// Backs SaveExtraDetailsPage, the page CreatePageFlow always places at the bottom of the
    /// stack, so it is shown after every other required page has been popped.
    /// </summary>
    public class SaveExtraDetailsViewModel : ExtraDetailsViewModel
    {
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                // Each read of the property builds a new Command, and its can-execute callback
                // returns true.
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            // When offline the command does nothing, with no message shown.
            if (await App.IsOnline())
            {
                IsBusy = true;
                try
                {
                    // Reads the model that the service's Save handler writes after each page, so
                    // it holds every answer given so far, including answers from a resumed
                    // registration.
                    var details = App.Current.SettingsService.ExtraDetails;
                    await App.Current.AuthenticationManager.SaveExtraDetails(details);
                    // Registration state is cleared only after the server save succeeds, so a
                    // failure leaves the details for a retry.
                    App.Current.SettingsService.IsRegistering = false;
                    App.Current.SettingsService.ExtraDetails = null;
                    // This page sits alone at the bottom of the stack, so the stack count is 1 and
                    // Navigate closes the whole modal.
                    await Navigate();
                }
                catch (Exception ex)
                {
                    // Error handling is marshalled onto the main thread because it shows UI.
                    Device.BeginInvokeOnMainThread(async () => await App.Current.HandleWebException(ex, "We could not save your extra registration details. Please try again.", ErrorResources.RegisterErrorTitle));
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
    }

    public class ExtraTermsDetailsViewModel : ExtraDetailsViewModel
    {
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            // The terms page has no input, so invoking the command is itself the acceptance,
            // recorded as Accepted set to true.
            var terms = new Terms
            {
                Accepted = true
            };
            // When validation fails, nothing is sent and the page stays open; no message is shown
            // to the user.
            if (terms.IsValid())
                await SaveDataAndProceed(terms);
        }
    }
    public class ExtraStudentDetailsViewModel : ExtraDetailsViewModel
    {
        string _StudentNumber;
        public string StudentNumber
        {
            get
            {
                return _StudentNumber;
            }
            set
            {
                _StudentNumber = value;
                RaisePropertyChanged(() => StudentNumber);
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            // The number is passed as typed; the rule for whether it is acceptable lives in
            // Student.IsValid.
            var student = new Student
            {
                StudentNumber = StudentNumber
            };
            if (student.IsValid())
                await SaveDataAndProceed(student);
        }
    }

    public class ExtraAccessibilityNeedsDetailsViewModel : ExtraDetailsViewModel
    {
        string _Details;
        public string Details
        {
            get
            {
                return _Details;
            }
            set
            {
                _Details = value;
                RaisePropertyChanged(() => Details);
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            var accessibility = new AccessibilityNeeds
            {
                Details = Details
            };
            // As on the other pages, invalid input leaves the user on this page without any
            // feedback.
            if (accessibility.IsValid())
                await SaveDataAndProceed(accessibility);
        }
    }
    public class ExtraAcademicAccommodationDetailsViewModel : ExtraDetailsViewModel
    {
        string _HallOfResidence;
        public string HallOfResidence
        {
            get
            {
                return _HallOfResidence;
            }
            set
            {
                _HallOfResidence = value;
                if (value != null)
                {
                    // Choosing a hall of residence implies no private residence.
                    PrivateResidence = "No";
                }
                RaisePropertyChanged(() => HallOfResidence);
            }
        }

        string _PrivateResidence;
        public string PrivateResidence
        {
            get
            {
                return _PrivateResidence;
            }
            set
            {
                _PrivateResidence = value;
                if (value != null)
                {
                    // A "yes" private residence clears the hall; the hall setter is then given
                    // null, so it does not reset PrivateResidence back.
                    switch (value.ToLower())
                    {
                        case "yes":
                            HallOfResidence = null;
                            break;
                        // Any value other than "yes", including "no", leaves HallOfResidence as it
                        // is.
                        case "no":
                        default:
                            break;
                    }
                }
                RaisePropertyChanged(() => PrivateResidence);
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            // Both values are passed so that IsValid can judge the hall and private-residence
            // answers together.
            var accommodation = new AcademicAccommodation
            {
                HallOfResidence = HallOfResidence,
                PrivateResidence = PrivateResidence
            };
            if (accommodation.IsValid())
                await SaveDataAndProceed(accommodation);
        }
    }
    public class ExtraFlightDetailsViewModel : ExtraDetailsViewModel
    {
        public ExtraFlightDetailsViewModel()
        {
            // Supplies the list that the origin-country picker binds to.
            Countries = App.Countries;
            // Arrival date starts as the current date and time so the picker has a value.
            ArrivalDate = DateTime.Now;
        }

        public string[] Countries { get; set; }

        string _OriginCountry;
        public string OriginCountry
        {
            get
            {
                return _OriginCountry;
            }
            set
            {
                _OriginCountry = value;
                RaisePropertyChanged(() => OriginCountry);
            }
        }

        string _DestinationAirport;
        public string DestinationAirport
        {
            get
            {
                return _DestinationAirport;
            }
            set
            {
                _DestinationAirport = value;
                RaisePropertyChanged(() => DestinationAirport);
            }
        }
        string _DestinationAirportTerminal;
        public string DestinationAirportTerminal
        {
            get
            {
                return _DestinationAirportTerminal;
            }
            set
            {
                _DestinationAirportTerminal = value;
                RaisePropertyChanged(() => DestinationAirportTerminal);
            }
        }
        string _Number;
        public string Number
        {
            get
            {
                return _Number;
            }
            set
            {
                _Number = value;
                RaisePropertyChanged(() => Number);
            }
        }
        DateTime _ArrivalDate;
        public DateTime ArrivalDate
        {
            get
            {
                return _ArrivalDate;
            }
            set
            {
                _ArrivalDate = value;
                RaisePropertyChanged(() => ArrivalDate);
            }
        }
        /// <summary>
        /// This starts as TimeSpan.Zero, which is midnight, until the user picks a time; date and
        /// time are kept separately and both are copied into Flight.
        /// </summary>
        TimeSpan _ArrivalTime;
        public TimeSpan ArrivalTime
        {
            get
            {
                return _ArrivalTime;
            }
            set
            {
                _ArrivalTime = value;
                RaisePropertyChanged(() => ArrivalTime);
            }
        }
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new Command(async () => await SaveCommandAsync(), () => true);
            }
        }

        public async Task SaveCommandAsync()
        {
            var flight = new Flight
            {
                OriginCountry = OriginCountry,
                DestinationAirport = DestinationAirport,
                DestinationAirportTerminal = DestinationAirportTerminal,
                ArrivalDate = ArrivalDate,
                ArrivalTime = ArrivalTime,
                Number = Number
            };

            // Flight.IsValid decides which of the six fields are required; this method adds no
            // checks of its own.
            if (flight.IsValid())
                await SaveDataAndProceed(flight);
        }
    }

    /// <summary>
    /// Base class for every page view model in the flow, holding the shared save-then-advance step.
    /// </summary>
    public class ExtraDetailsViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// The service stores the answer first, then navigation reveals the next page in the flow.
        /// </summary>
        public async Task SaveDataAndProceed(object data)
        {
            // The sender type, the sender string and the message name must match the service's
            // Subscribe call exactly, or no handler runs and the answer is dropped without any
            // error.
            MessagingCenter.Send<string, object>("ExtraDetailsService", "Save", data);
            // MessagingCenter.Send runs the subscriber callbacks before it returns, so Details has
            // already been updated when the page is popped.
            await Navigate();
        }

        public static async Task Navigate()
        {
            // Assumes the extra-details flow is the first modal; throws if the modal stack is
            // empty.
            var page = App.Current.MainPage.Navigation.ModalStack.First();

            // Example: a flow with the Terms and Student pages has the stack [Save, Student,
            // Terms] with Terms on top, a count of 3. Saving Terms pops to a count of 2, and
            // saving Student pops to 1. The Save page then closes the modal.
            var navigation = page.Navigation;

            // On the last remaining page the whole modal closes; otherwise one page is popped to
            // show the next step.
            if (navigation.NavigationStack.Count <= 1)
                await navigation.PopModalAsync();
            else
                await navigation.PopAsync();
        }
    }
}
