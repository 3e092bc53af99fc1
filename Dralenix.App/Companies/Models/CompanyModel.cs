using System.Collections.Generic;
using Dralenix.Config;

namespace Dralenix.Companies.Models
{
    /// <summary>
    /// The whole configuration: every company the build knows.
    /// </summary>
    public class AppConfigurationModel
    {
        public bool IsProduction { get; set; }
        public List<CompanyModel> Companys { get; set; } = new List<CompanyModel>();
    }

    /// <summary>
    /// One company: who it is, what the app offers for it and where its servers are.
    /// </summary>
    public class CompanyModel
    {
        public CompanyEnum Id { get; set; }
        public CompanyDetailsModel Company { get; set; }
        public CompanyAppConfigurationModel AppConfiguration { get; set; }
        public CompanyUrlsModel Urls { get; set; }
        /// <summary>
        /// Region names to show; empty shows all.
        /// </summary>
        public List<string> RegionsToShow { get; set; } = new List<string>();
        public List<string> RegionsToIgnore { get; set; } = new List<string>();
        /// <summary>
        /// Region types to show; empty shows all.
        /// </summary>
        public List<string> RegionTypesToShow { get; set; } = new List<string>();
    }

    public class CompanyDetailsModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The transit operators whose routes the journey planner keeps.
        /// </summary>
        public List<string> JourneyPlannerOperators { get; set; } = new List<string>();
        public List<CompanyContactModel> Contacts { get; set; } = new List<CompanyContactModel>();
    }

    public class CompanyContactModel
    {
        public string Name { get; set; }
        public CompanyAddressModel Address { get; set; }
        public string SupportEmail { get; set; }
        public string Telephone { get; set; }
    }

    public class CompanyAddressModel
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
    }

    public class CompanyUrlsModel
    {
        /// <summary>
        /// The company's server; ends with "/".
        /// </summary>
        public string DralenixBase { get; set; }
        public string Terms { get; set; }
        public string PrivacyPolicy { get; set; }
    }

    public class CompanyAppConfigurationModel
    {
        public TelraVoPassengerConfiguration TelraVoPassenger { get; set; } = new TelraVoPassengerConfiguration();
        public DralenixPassengerConfiguration DralenixPassenger { get; set; } = new DralenixPassengerConfiguration();
        /// <summary>
        /// The passenger app's own settings for this company.
        /// </summary>
        public NexStopAppSettings NexStop { get; set; } = new NexStopAppSettings();
    }

    public class TelraVoPassengerConfiguration
    {
        public FeaturesConfiguration Features { get; set; } = new FeaturesConfiguration();
        /// <summary>
        /// Null when the company has no registration.
        /// </summary>
        public RegistrationConfiguration Registration { get; set; }
        public LoginConfiguration Login { get; set; } = new LoginConfiguration();
        public bool HasOnlyFrequameNoDefault { get; set; }
        public bool MapTrafficLayer { get; set; }
        public bool ShowBusesNotInService { get; set; }
        public bool ReadonlyAccount { get; set; }
        public bool HasRegisterExtraCapacity { get; set; }
        /// <summary>
        /// The page the welcome message leads to.
        /// </summary>
        public AppPage? WelcomeMessageAction { get; set; }
    }

    public class DralenixPassengerConfiguration
    {
        public bool HasBusTimingStatus { get; set; }
        public bool HasFares { get; set; }
    }

    public class FeaturesConfiguration
    {
        public List<AppPage> Pages { get; set; } = new List<AppPage>();
        public List<AppPage> Menu { get; set; } = new List<AppPage>();
    }

    public class RegistrationConfiguration
    {
        public List<RegistrationPage> Pages { get; set; } = new List<RegistrationPage>();
    }

    public class LoginConfiguration
    {
        public LoginType Type { get; set; }
    }
}
