/*
 * Two view models for the planner's results: one holds the directions response passed to its
 * constructor, and the other holds a single route plus a command that opens a link in the
 * system-preferred browser.
 */
using System.Windows.Input;
using GalroZo.GoogleServices.Entities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// The routes found between two places.
    /// </summary>
    public class JourneyPlannerResultViewModel : BaseViewModelExtendable
    {
        public JourneyPlannerResultViewModel(DirectionsRequestRespModel results)
        {
            Results = results;
        }

        #region Data Context

        /// <summary>
        /// Plain auto-properties raise no change notice, so a bound page shows these only if they
        /// are set before binding.
        /// </summary>
        public string Origin { get; set; }
        public string Destination { get; set; }
        public DirectionsRequestRespModel Results { get; }

        #endregion Data Context
    }

    /// <summary>
    /// One route, step by step.
    /// </summary>
    public class JourneyPlannerResultsDetailViewModel : BaseViewModelExtendable
    {
        #region Data Context

        public Route Route { get; set; }

        #endregion Data Context

        /// <summary>
        /// Opens the bus operator's web site.
        /// </summary>
        public ICommand AgencyLinkCommand => new Command<string>(async url =>
        {
            // A null or empty url is ignored instead of being passed to Browser.OpenAsync.
            if (!string.IsNullOrEmpty(url))
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
        });
    }
}
