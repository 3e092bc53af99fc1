/*
 * Shows the vehicles available in the user's current region and a detail view for one of them.
 * Each time the page appears it fetches the list, but only when the app is online, and puts the
 * result into the view model's Items. Picking a row fills the view model's Vehicle, passes the
 * vehicle's Ref to VehicleStatusComponent and shows the detail. The hide button clears all three
 * again.
 */
using FenleNor.PassengerApp.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Resources;
using Lottie.Forms;
using FenleNor.PassengerApp.Views.Components;

namespace FenleNor.PassengerApp.Views.Travel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VehiclesPage : ContentPage
	{
		VehiclesViewModel ViewModel => (VehiclesViewModel)BindingContext;

		public VehiclesPage()
		{
			InitializeComponent();
			// IsLoading starts true so the first load can be shown, and it is cleared only after
			// the first fetch attempt ends.
			BindingContext = new VehiclesViewModel { IsLoading = true };
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The task is not awaited, so OnAppearing returns before the fetch finishes.
			GetVehicles_CommandAsync();
		}

		public ICommand GetVehicles_Command => new Command(async () => await GetVehicles_CommandAsync());
		public async Task GetVehicles_CommandAsync()
		{
			if (await App.IsOnline())
			{
				ViewModel.IsBusy = true;

				try
				{
					var response = await App.Current.TelraVoApiService.GetVehicles(App.Current.SettingsService.Region.Id);
					ViewModel.Items = response.Objects.ToObservableCollection();
				}
				catch (Exception)
				{
					// On failure Items keeps its earlier contents, and the error dialog is posted
					// to the main thread.
					Device.BeginInvokeOnMainThread(async () => await App.Current.DisplayErrorMessage(ErrorResources.CannotGetVehiclesTitle, ErrorResources.CannotGetVehicles, AppResources.TryAgain));
				}
			}

			// This also runs when offline, so the busy and loading flags are always cleared even
			// when nothing was fetched.
			ViewModel.IsBusy = false;
			ViewModel.IsLoading = false;
		}

		public async Task ShowDetailsCommandAsync(Vehicle v)
		{
			VehicleStatusComponent.VehicleRef = v.Ref;
			ViewModel.Vehicle = v;
			ViewModel.ShowDetail = true;
		}

		public async Task HideDetailsCommandAsync()
		{
			VehicleStatusComponent.VehicleRef = null;
			ViewModel.Vehicle = null;
			ViewModel.ShowDetail = false;
		}

		async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection after showing details fires this handler again with a null
			// item, which this check skips.
			if (e.SelectedItem == null) return;

			var vehicle = (Vehicle)e.SelectedItem;

			await ShowDetailsCommandAsync(vehicle);

			((ListView)sender).SelectedItem = null;
		}


		async void HideModalButton_Clicked(object sender, EventArgs e) => await HideDetailsCommandAsync();
	}
}
