/*
 * Shows ticket groups bound to a GroupTicketsViewModel created in the constructor. Each time the
 * page appears, it starts loading groups and clears the loading flag once they arrive. It also
 * sets whether the bus pass applies, based on the company's configured pages. The bus pass command
 * opens a company web page.
 */
using Dralenix.Companies;
using FenleNor.PassengerApp.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupTicketsPage : ContentPage
    {
        /// <summary>
        /// Casts whatever BindingContext holds, so replacing it with another type makes this throw.
        /// </summary>
        private GroupTicketsViewModel ViewModel => (GroupTicketsViewModel)BindingContext;

        public GroupTicketsPage()
        {
            // Set before InitializeComponent so the bindings start in the loading state.
            BindingContext = new GroupTicketsViewModel { IsLoading = true };
            InitializeComponent();
            GroupList.ItemTemplate = new DataTemplate(CreateGroupCell);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so HasBuspass below is set while groups may still be loading.
            LoadFirstGroups();

            ViewModel.HasBuspass = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages
                    .Any(page => page == AppPage.BusPass);
        }

        private async Task LoadFirstGroups()
        {
            await ViewModel.GetGroups(false);

            ViewModel.IsLoading = false;

        }

        protected override void OnDisappearing()
        {

            base.OnDisappearing();
        }


        /// <summary>
        /// Each read of this property returns a new Command.
        /// </summary>
        public ICommand GoToBusPassCommand => new Command(async () => { await GoToBusPassCommandAsync(); });

        public async Task GoToBusPassCommandAsync()
        {
            // The bus pass page is DralenixBase with "/buspass" appended, opened in the device's
            // external browser.
            await Browser.OpenAsync(App.Current.CompanyConfiguration.Urls.DralenixBase + "/buspass", new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.External,
                TitleMode = BrowserTitleMode.Show
            });
        }
    }
}
