/*
 * Shows a list of destinations and marks the one saved in settings as selected. The constructor
 * reads the saved destination, converts the given items with DestinationViewModel.List, and binds
 * them before the XAML loads. Tapping a row only clears the ListView selection.
 */
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Extensions;

using FenleNor.PassengerApp.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinationPage : ContentPage
    {
        private DestinationModel destination;

        private DestinationViewModel ViewModel
        {
            get => (DestinationViewModel)BindingContext;
        }

        public DestinationPage(System.Collections.Generic.IEnumerable<DestinationModel> itemsList)
        {
            destination = App.Current.SettingsService.Destination;
            var list = DestinationViewModel.List(itemsList).ToList();

            foreach (var item in list)
            {
                // When no destination is saved, `destination?.Id` is null, so the match depends on
                // how null compares with each item's Id.
                item.ItemSelected = (destination?.Id) == item.Id;
            }

            BindingContext = new DestinationViewModel
            {
                Items = list.ToObservableCollection()
            };
            
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
        }

        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with null, and this check
            // ends that second call.
            if (e.SelectedItem == null)
                return;

            ((ListView)sender).SelectedItem = null;
        }
    }
}
