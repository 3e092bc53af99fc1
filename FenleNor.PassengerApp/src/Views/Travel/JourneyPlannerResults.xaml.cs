/*
 * Shows a directions response as a list of routes: the constructor wraps the response and the
 * origin and destination in a view model used for binding, and choosing a route awaits navigation
 * to its detail page, then clears the selection.
 */
using GalroZo.GoogleServices.Entities;
using System;
using FenleNor.PassengerApp.Helpers;
using Dralenix.App.ViewModels.Travel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JourneyPlannerResults : ContentPage
	{
		DirectionsRequestRespModel results;
		public JourneyPlannerResults()
		{
			InitializeComponent();
		}

        public JourneyPlannerResults (string origin, string destination, DirectionsRequestRespModel results)
		{
            BindingContext = new JourneyPlannerResultViewModel(results) { Origin = origin, Destination = destination };
			InitializeComponent ();
		}

        async void ListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var route = e.SelectedItem as Route;

            // Clearing the selection below raises this event again with a null item, which this
            // check ignores.
            if (route is null)
                return;

            await NavigationHelper.JourneyPlannerResultsDetailPage(route);

            //clears the item selection
            ((ListView)sender).SelectedItem = null;
        }
    }
}
