/*
 * Holds the coach-hire form on top of the support form it extends. The page binds the trip fields,
 * Message turns them into one block of text, and IsFormValid checks the fields before anything is
 * sent. Message is rebuilt on every read, so it always matches the current trip fields.
 * IsFormValid reports at most one problem per call through MessagingCenter and returns a task that
 * is already completed.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Dralenix.App.Resources;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Company
{
    /// <summary>
    /// The coach-hire request: the support form's contact fields plus the trip. The message sent
    /// is composed from the trip fields.
    /// </summary>
    public class BookACoachViewModel : HelpViewModel
    {
        #region Data Context

        private bool _OneWayOnly;
        private bool _EditPersonalDetails;
        private string _Origin;
        private string _Destination;
        /// <summary>
        /// Kept as text and parsed only in IsFormValid, so any entry is accepted until validation.
        /// </summary>
        private string _NumberOfPassengers;
        /// <summary>
        /// Both dates start at today's midnight and both times at zero, so an untouched form has
        /// equal outward and return instants, and IsFormValid accepts those.
        /// </summary>
        private DateTime _Date = DateTime.Today;
        private TimeSpan _Time;
        private DateTime _ReturnDate = DateTime.Today;
        private TimeSpan _ReturnTime;
        private string _Requirements;

        /// <summary>
        /// When true, the return date and time are neither printed in Message nor checked by
        /// IsFormValid.
        /// </summary>
        public bool OneWayOnly
        {
            get => _OneWayOnly;
            set
            {
                _OneWayOnly = value;
                RaisePropertyChanged(() => OneWayOnly);
            }
        }

        /// <summary>
        /// True while the user edits the contact details instead of seeing them as text.
        /// </summary>
        public bool EditPersonalDetails
        {
            get => _EditPersonalDetails;
            set
            {
                _EditPersonalDetails = value;
                RaisePropertyChanged(() => EditPersonalDetails);
            }
        }

        public string Origin
        {
            get => _Origin;
            set
            {
                _Origin = value;
                RaisePropertyChanged(() => Origin);
            }
        }

        public string Destination
        {
            get => _Destination;
            set
            {
                _Destination = value;
                RaisePropertyChanged(() => Destination);
            }
        }

        public string NumberOfPassengers
        {
            get => _NumberOfPassengers;
            set
            {
                _NumberOfPassengers = value;
                RaisePropertyChanged(() => NumberOfPassengers);
            }
        }

        public DateTime Date
        {
            get => _Date;
            set
            {
                _Date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public TimeSpan Time
        {
            get => _Time;
            set
            {
                _Time = value;
                RaisePropertyChanged(() => Time);
            }
        }

        public DateTime ReturnDate
        {
            get => _ReturnDate;
            set
            {
                _ReturnDate = value;
                RaisePropertyChanged(() => ReturnDate);
            }
        }

        public TimeSpan ReturnTime
        {
            get => _ReturnTime;
            set
            {
                _ReturnTime = value;
                RaisePropertyChanged(() => ReturnTime);
            }
        }

        public string Requirements
        {
            get => _Requirements;
            set
            {
                _Requirements = value;
                RaisePropertyChanged(() => Requirements);
            }
        }

        /// <summary>
        /// The request as text: origin, destination, passengers, the outward and return times and
        /// the requirements.
        /// </summary>
        public override string Message
        {
            // Each read rebuilds the text. A Date at midnight plus a Time of 9:05 prints as that
            // day followed by 09:05, and in this custom format '/' becomes the current culture's
            // date separator.
            get
            {
                var message = new StringBuilder();
                message.AppendLine($"{AppResources.Origin}: {Origin}");
                message.AppendLine($"{AppResources.Destination}: {Destination}");
                message.AppendLine($"{AppResources.BookACoachNumberOfPassengers}: {NumberOfPassengers}");
                message.AppendLine($"{AppResources.Date}: {Date.Add(Time):dd/MM/yyyy HH:mm}");

                // A one-way trip prints the one-way label in place of the return line.
                if (OneWayOnly)
                {
                    message.AppendLine(AppResources.BookACoachOneWayOnly);
                }
                else
                {
                    message.AppendLine($"{AppResources.ReturnJourney}: {ReturnDate.Add(ReturnTime):dd/MM/yyyy HH:mm}");
                }

                message.AppendLine($"{AppResources.BookACoachRequirements}: {Requirements}");
                return message.ToString();
            }
            // Assigning passes the value to the base property, but reading here still returns the
            // composed text.
            set => base.Message = value;
        }

        #endregion Data Context

        /// <summary>
        /// True when the contact details, origin, destination and a number of passengers are given
        /// and the return is not before the outward journey. Otherwise sends the reason as an
        /// "Error" message from "BookACoachViewModel".
        /// </summary>
        public Task<bool> IsFormValid()
        {
            string error = null;

            // The checks run in order and the first one that fails sets the error, so only one
            // reason is reported.
            if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName)
                || string.IsNullOrWhiteSpace(Origin) || string.IsNullOrWhiteSpace(Destination))
            {
                error = ErrorResources.PleaseCompleteForm;
            }
            else if (!int.TryParse(NumberOfPassengers, out var passengers) || passengers < 1)
            {
                // Reached when the text is not an integer or is below 1, so "abc", "0" and "-2"
                // all land here; " 3" parses because int.TryParse allows surrounding white space
                // by default.
                error = AppResources.BookACoachNumberOfPassengers;
            }
            else if (!OneWayOnly && ReturnDate.Add(ReturnTime) < Date.Add(Time))
            {
                // Reached only for return trips whose return instant is strictly before the
                // outward one; equal instants pass.
                error = AppResources.ReturnJourney;
            }

            if (error != null)
            {
                // The sender is the string itself, so a subscriber must register with string as
                // the sender type and "Error" as the message name. The tuple holds the title and
                // the label of the failing field.
                MessagingCenter.Send("BookACoachViewModel", "Error", new Tuple<string, string>(ErrorResources.FormIncomplete, error));
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
    }
}
