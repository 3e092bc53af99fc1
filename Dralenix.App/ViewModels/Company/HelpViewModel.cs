/*
 * Holds the state of a support form that a page binds to: the chosen issue, the sender's contact
 * fields, the message text and the company whose contacts are shown, each raising PropertyChanged
 * when set. Issues supplies the fixed choices, and Reason holds the chosen one. Two commands pass
 * tapped addresses and numbers to the platform's e-mail and phone apps. Message is virtual, so a
 * derived form can compose it from its own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.Companies.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Company
{
    /// <summary>
    /// The support form: the issue, the user's contact details and the message, plus the
    /// company's contacts.
    /// </summary>
    public class HelpViewModel : BaseViewModelExtendable
    {
        public HelpViewModel()
        {
        }

        /// <summary>
        /// Preselects the issue.
        /// </summary>
        public HelpViewModel(HelpIssue reason)
        {
            // Issues is filled by its initializer before this body runs, so the lookup sees all
            // four entries. A reason that is not in the list leaves Reason null.
            Reason = Issues.FirstOrDefault(x => x.Item1 == reason);
        }

        #region Data Context

        private Tuple<HelpIssue, string> _Reason;
        private bool _IsLoggedOut;
        private string _Username;
        private string _Email;
        private string _FirstName;
        private string _LastName;
        private string _MobileNumber;
        private string _Message;
        private CompanyDetailsModel _Company;

        /// <summary>
        /// The issues the user can pick, with their names.
        /// </summary>
        public List<Tuple<HelpIssue, string>> Issues { get; } = new List<Tuple<HelpIssue, string>>
        {
            new Tuple<HelpIssue, string>(HelpIssue.RequestTicket, "Request a ticket"),
            new Tuple<HelpIssue, string>(HelpIssue.BookingRequest, "Booking request"),
            new Tuple<HelpIssue, string>(HelpIssue.BusFeedback, "Bus feedback"),
            new Tuple<HelpIssue, string>(HelpIssue.AdditionalCapacityRequired, "Additional capacity required"),
        };

        public Tuple<HelpIssue, string> Reason
        {
            get => _Reason;
            set
            {
                _Reason = value;
                RaisePropertyChanged(() => Reason);
            }
        }

        /// <summary>
        /// True when no user is signed in, so the contact fields are entered by hand.
        /// </summary>
        public bool IsLoggedOut
        {
            get => _IsLoggedOut;
            set
            {
                _IsLoggedOut = value;
                RaisePropertyChanged(() => IsLoggedOut);
            }
        }

        public string Username
        {
            get => _Username;
            set
            {
                _Username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Email
        {
            get => _Email;
            set
            {
                _Email = value;
                RaisePropertyChanged(() => Email);
            }
        }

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

        public string MobileNumber
        {
            get => _MobileNumber;
            set
            {
                _MobileNumber = value;
                RaisePropertyChanged(() => MobileNumber);
            }
        }

        /// <summary>
        /// Virtual, so a derived form can return text it builds itself in place of the stored
        /// value.
        /// </summary>
        public virtual string Message
        {
            get => _Message;
            set
            {
                _Message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// The company, whose contacts are listed on the second tab.
        /// </summary>
        public CompanyDetailsModel Company
        {
            get => _Company;
            set
            {
                _Company = value;
                RaisePropertyChanged(() => Company);
            }
        }

        #endregion Data Context

        #region Commands

        /// <summary>
        /// Opens a new e-mail to the tapped support address.
        /// </summary>
        public ICommand Email_Clicked_Command => new Command<string>(async email =>
        {
            // Each read of the property builds a new command. A null or empty address is ignored,
            // so nothing opens.
            if (!string.IsNullOrEmpty(email))
            {
                // The address is placed after the mailto: scheme unchanged, so the platform opens
                // a new message addressed to it.
                await Launcher.OpenAsync($"mailto:{email}");
            }
        });

        /// <summary>
        /// Dials the tapped telephone number.
        /// </summary>
        public ICommand Telephone_Tapped_Command => new Command<string>(async telephone =>
        {
            // A null or empty number is ignored.
            if (!string.IsNullOrEmpty(telephone))
            {
                // Spaces are removed before the tel: scheme is added, so "012 345" is dialled as
                // "012345".
                await Launcher.OpenAsync($"tel:{telephone.Replace(" ", "")}");
            }
        });

        #endregion Commands
    }
}
