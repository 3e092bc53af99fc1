using System;
using System.IO;
using System.Linq;
using Android.App;
using Dralenix.AppConfiguration.Droid;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Newtonsoft.Json;

[assembly: Xamarin.Forms.Dependency(typeof(LocalMothershipImplementation))]
namespace Dralenix.AppConfiguration.Droid
{
    /// <summary>
    /// The company configuration shipped with the app as the asset companies.json.
    /// </summary>
    public class LocalMothershipImplementation : IMothership
    {
        public AppConfigurationModel AppConfiguration { get; private set; }

        /// <summary>
        /// Loads the configuration, keeping only the companies this build is for. The environment
        /// variable DRALENIX_BASE_URL, when set, replaces every company's server address.
        /// </summary>
        public void Init(Activity activity, bool isProduction, CompanyEnum[] companies)
        {
            using (var reader = new StreamReader(activity.Assets.Open("companies.json")))
            {
                AppConfiguration = JsonConvert.DeserializeObject<AppConfigurationModel>(reader.ReadToEnd());
            }

            AppConfiguration.IsProduction = isProduction;
            AppConfiguration.Companys = AppConfiguration.Companys.Where(x => companies.Contains(x.Id)).ToList();

            var baseUrl = Environment.GetEnvironmentVariable("DRALENIX_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl))
            {
                foreach (var company in AppConfiguration.Companys)
                {
                    company.Urls.DralenixBase = baseUrl;
                }
            }
        }

        /// <summary>
        /// Shows only the regions of these types for the company (null company: nothing).
        /// </summary>
        public void OnlyShowRegionTypes(CompanyModel company, string[] types)
        {
            if (company == null)
                return;

            company.RegionTypesToShow = types.ToList();
        }

        /// <summary>
        /// Shows only the regions of these names for the company (null company: nothing).
        /// </summary>
        public void OnlyShowRegions(CompanyModel company, string[] names)
        {
            if (company == null)
                return;

            company.RegionsToShow = names.ToList();
        }
    }
}
