/*
 * Lets the user pick a time-ticket tag filter from a modal list. On appearing and when online, it
 * loads the region's tags, puts an "All" entry first, and marks the entry whose Id matches the
 * stored tag. Picking an entry saves it, broadcasts TagChanged and closes the modal.
 */
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.TelraVoApi;
using Dralenix.App.ViewModels.Tickets;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketFilterPage : ContentPage
	{
		private TicketTagListViewModel ViewModel => (TicketTagListViewModel)BindingContext;

		private const string AllTag = "All";

		public TicketFilterPage()
		{
			// Starts busy so loading shows until OnAppearing clears it, online or not.
			BindingContext = new TicketTagListViewModel { IsBusy = true };

			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			if (await App.IsOnline())
			{
				try
				{
					var items = new List<TicketTagViewModel>();

					ViewModel.IsBusy = true;

					var response = await App.Current.TelraVoApiService.TicketingService.GetTags(App.Current.SettingsService.Region?.Name, TicketingService.TicketCategory.time);
					items.Add(new TicketTagViewModel { Id = AllTag, Name = AllTag });

					// Only response groups keyed "tags" add entries.
					foreach (var ticketFilter in response.Objects.Where(x => x.Key == "tags"))
					{
						var filters = ticketFilter.Objects.Select(t => new TicketTagViewModel(t)).ToList();
						items.AddRange(filters);
					}

					var currentTag = App.Current.SettingsService.TicketTag;

					items.ForEach(x => x.IsSelected = x.Id == currentTag);

					ViewModel.Items = items.ToObservableCollection();
				}
				catch (Exception)
				{
					ViewModel.IsBusy = false;
				}
			}

			ViewModel.IsBusy = false;
		}

		private async void Ticket_Selected(object sender, SelectedItemChangedEventArgs e)
		{
			// Also absorbs the null selection raised when SelectedItem is cleared at the end.
			if (e.SelectedItem == null || !(e.SelectedItem is TicketTagViewModel tag))
				return;

			((TicketTagViewModel)e.SelectedItem).IsSelected = true;

			// IsBusy ignores further taps while a pick is saved and the modal closes.
			if (ViewModel.IsBusy)
				return;

			ViewModel.IsBusy = true;

			if (tag.Id == AllTag)
			{
				// Choosing All stores an empty tag, not the "All" sentinel.
				App.Current.SettingsService.TicketTag = "";
			}
			else
			{
				App.Current.SettingsService.TicketTag = tag.Id;
			}

			MessagingCenter.Send("TicketFilterPage", "TagChanged");

			if (Navigation.ModalStack.Count > 0)
			{
				await Navigation.PopModalAsync();
			}

			((ListView)sender).SelectedItem = null;
		}

		private async void Close_Clicked(object sender, EventArgs e)
		{
			if (Navigation.ModalStack.Count > 0)
			{
				await Navigation.PopModalAsync();
			}
		}
	}
}
