namespace FenleNor.PassengerApp.Views.Company {
  using System.Linq;
  using Dralenix.App.Extensions;
  using FenleNor.PassengerApp.ViewModels;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class YourDestinationPage : ContentPage {
    Dralenix.App.Services.Models.Api.Response.TelraVo.DestinationModel region;

    YourDestinationViewModel ViewModel {
      get {
        return (YourDestinationViewModel)BindingContext;
      }
    }

    /// <summary>
    /// Items are built once here from the saved setting. Nothing on this page rebuilds them while
    /// it stays open.
    /// </summary>
    public YourDestinationPage() {
      // Retrieve the destination stored in the settings
      region = App.Current.SettingsService.Destination;

      // Map the destination to destination item view models
      var list = YourDestinationViewModel.List(region).ToList();
      
      // Create the view model
      BindingContext = new YourDestinationViewModel() {
        Items = list.ToObservableCollection()
      };

      InitializeComponent();
    }

    /// Trigger when item is selected
    async void Item_Selected(object sender, SelectedItemChangedEventArgs e) {
      // Clearing SelectedItem below fires this event again with a null item. Returning here ends
      // that second call.
      if(e.SelectedItem == null)return;
      ((ListView)sender).SelectedItem = null;
    }

  }
}
