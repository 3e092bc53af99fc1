/*
 * Shows the stored user's details: the constructor loads the XAML layout, binds a register view
 * model built from that user when one exists, and sets the page title and company name.
 */
using System.IO;
using Humanizer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Humanizer.Localisation;
using GalroZo.Connectivity;
using FFImageLoading;
using FFImageLoading.Forms;
using FenleNor.PassengerApp.Views.Components;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YourDetailsPageReadonly : ContentPage
    {
		/// <summary>
		/// A plain cast of BindingContext, so it is null when no stored user was found and no
		/// context was set elsewhere.
		/// </summary>
		Dralenix.App.ViewModels.Account.RegisterViewModel ViewModel { get => (Dralenix.App.ViewModels.Account.RegisterViewModel)BindingContext; }
		public Stream StreamToPreview { get; set; }
		public Stream StreamToUpload { get; set; }
		/// <summary>
		/// Read once, before the constructor body runs.
		/// </summary>
		Dralenix.App.Services.Models.ApiV2.UserModel user = App.Current.SettingsService.User;

		public YourDetailsPageReadonly()
		{
			InitializeComponent();

			if (App.Current.SettingsService.User != null)
				BindingContext = new Dralenix.App.ViewModels.Account.RegisterViewModel(App.Current.SettingsService.User, isPhoneNumberReadonly: false, isEditing: true);

			Title = Dralenix.App.Resources.AppResources.MenuYourDetails;
			// CompanyName comes from the XAML, so this must follow InitializeComponent.
			CompanyName.Text = App.Current.CompanyConfiguration.Company.Name;
		}
    }
}
