/*
 * Page showing the details of one route, wrapping the given Route in a view model that its XAML
 * bindings read from.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.ViewModels.Travel;
using GalroZo.GoogleServices.Entities;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyPlannerResultsDetail : ContentPage
    {
        public JourneyPlannerResultsDetail()
        {
            InitializeComponent();
        }
        public JourneyPlannerResultsDetail(Route route)
        {
            // The view model is assigned before InitializeComponent, so bindings created while
            // loading the XAML already find the route.
            this.BindingContext = new JourneyPlannerResultsDetailViewModel()
            {
                Route = route
            };
            InitializeComponent();
        }
    }
}
