/*
 * Backs the mobile login screen. It holds a fixed country list with a selected country, the
 * entered number, and flags for NFC, terms and the other login option; each of these except
 * Countries raises change notification when set.
 */
using System.Collections.Generic;
using System.Linq;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    public class LoginMobileViewModel : BaseViewModelExtendable
    {
        string number;
        CountryModel selectedCountry;
        bool _HasNfcTurnedOn;
        bool _Terms;
        bool _HasOtherlLogin;

        public LoginMobileViewModel()
        {
            // Two entries share the code "GB", so Code alone cannot tell them apart; only Name
            // distinguishes them.
            Countries = new List<CountryModel>()
            {
                new CountryModel { Name = CountryResources.UnitedKingdom, Code = 
                "GB" },
                new CountryModel { Name = "Ireland", Code = "IE" },
                new CountryModel { Name = "Isle of Man", Code = "GB" },
            };

            // The default is matched by the localized name, so it relies on the same resource
            // string used in the first entry. With no match, SelectedCountry becomes null.
            SelectedCountry = Countries.FirstOrDefault(x => x.Name ==
            CountryResources.UnitedKingdom);
        }

        public string Number
        {
            get => number;
            set
            {
                number = value;
                RaisePropertyChanged(() => Number);
            }
        }

        public List<CountryModel> Countries { get; set; }

        public CountryModel SelectedCountry
        {
            get => selectedCountry;
            set
            {
                selectedCountry = value;
                RaisePropertyChanged(() => SelectedCountry);
            }
        }

        public bool HasNfcTurnedOn
        {
            get => _HasNfcTurnedOn;
            set { _HasNfcTurnedOn = value; RaisePropertyChanged(() => HasNfcTurnedOn); }
        }
        public bool Terms
        {
            get => _Terms;
            set { _Terms = value; RaisePropertyChanged(() => Terms); }
        }
        public bool HasOtherlLogin
        {
            get => _HasOtherlLogin;
            set
            {
                _HasOtherlLogin = value;
                RaisePropertyChanged(() => HasOtherlLogin);
            }
        }
    }

    /// <summary>
    /// A plain pair of display name and code that raises no change notification.
    /// </summary>
    public class CountryModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
