/*
 * Supplies a Xamarin.Forms resource dictionary whose entries come from its paired XAML, plus three
 * factories that each wrap a new template view in a ViewCell. Any template built from these
 * factories gets a separate cell and view per call.
 */
using FenleNor.PassengerApp.Views.Templates;
using FenleNor.PassengerApp.Views.Templates.EmptyState;
using FenleNor.PassengerApp.Views.Templates.SearchResults;
using FenleNor.PassengerApp.Templates.Recents;
using FenleNor.PassengerApp.Templates.SearchResults;
using FenleNor.PassengerApp.Templates.WhereTo;
using FenleNor.PassengerApp.Templates.UserLocation;
using FenleNor.PassengerApp.Controls;
using FenleNor.PassengerApp.Helpers;
using FenleNor.PassengerApp.Templates.Announcements;
using FenleNor.PassengerApp.Templates.Conversation;
using FenleNor.PassengerApp.Templates.Survey;
using FenleNor.PassengerApp.Templates.TrackerSearch;
using FenleNor.PassengerApp.Renderers;
using FenleNor.PassengerApp.Templates.Companies;
using FenleNor.PassengerApp.Resx;
using FenleNor.PassengerApp.Templates.Schedule;

using Dralenix.AppService;
using Dralenix.AppService.Models;
using Xamarin.Forms;
using System.Runtime;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.Views.Templates;

namespace FenleNor.PassengerApp
{
    public partial class ResourcesDictionaryPage : ResourceDictionary
    {
        public ResourcesDictionaryPage()
        {
            // Loads the resources declared in the paired XAML markup, so lookups on this
            // dictionary find nothing before it runs.
            InitializeComponent();
        }

        /// <summary>
        /// Returns object so it fits the Func&lt;object&gt; a DataTemplate constructor takes; each
        /// call creates a new DepartureCellTemplate, so no view is shared between cells.
        /// </summary>
        private static object LoadDepartureCellTemplate()
        {
            return new ViewCell
            {
                View = new DepartureCellTemplate()
            };
        }

        /// <summary>
        /// Same pattern, giving each cell its own BusStopCellTemplate.
        /// </summary>
        private static object LoadBusStopCellTemplate()
        {
            return new ViewCell
            {
                View = new BusStopCellTemplate()
            };
        }

        /// <summary>
        /// Same pattern, giving each cell its own DestinationItemTemplate.
        /// </summary>
        private static object LoadDestinationItemTemplate()
        {
            return new ViewCell
            {
                View = new DestinationItemTemplate()
            };
        }
    }
}
