/*
 * Loads service updates for the region chosen in settings and shows them in a list. A placeholder
 * view model flagged as loading is bound first, and on appearing the page fetches updates. On
 * success it swaps in a ServiceUpdatesViewModel; otherwise it clears the loading flag. Selecting a
 * list item opens its detail page.
 */
using System;
using Dralenix.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceUpdatesPage : ContentPage
    {
        public ServiceUpdatesPage()
        {
            BindingContext = new BaseViewModelExtendable { IsLoading = true };
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            var baseViewModelExtendable = (BaseViewModelExtendable)BindingContext;
            // After a failed fetch the flag is false, so later appearances do not retry.
            if (baseViewModelExtendable.IsLoading)
            {
                // Passes null when no region is set.
                var result = await App.Current.ApiService.ServiceUpdates(App.Current.SettingsService.Region?.Name);
                if (result.Success && result.Result.Items != null)
                {
                    BindingContext = new ServiceUpdatesViewModel(result.Result?.Items);
                }
                else
                {
                    baseViewModelExtendable.IsLoading = false;
                }
            }

            base.OnAppearing();
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, which stops
            // here.
            if (e.SelectedItem == null)
            {
                return;
            }
            // deselect
            ((ListView)sender).SelectedItem = null;

            if (e.SelectedItem is ServiceUpdateViewModel serviceUpdateViewModel)
            {
                await Navigation.PushAsync(new ServiceUpdatePage(serviceUpdateViewModel));
            }
        }
    }
}
