/*
 * Lists the documents of a group and opens a tapped document's URL in the system-preferred
 * browser. The item-taking constructor builds the view model before the XAML loads.
 */
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Company
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentGroupPage : ContentPage
	{
		private DocumentGroupViewModel ViewModel => (DocumentGroupViewModel)BindingContext;

		public DocumentGroupPage()
		{
			InitializeComponent();
		}

		public DocumentGroupPage(DocumentGroupItem documentGroupItem)
		{
			BindingContext = new DocumentGroupViewModel(documentGroupItem)
			{
				IsLoading = false,
			};

			InitializeComponent();
		}

		private void Item_Selected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection afterward fires this handler again with a null item, which
			// this type check skips. Clearing it also lets the same document be opened twice.
			if (e.SelectedItem is DocumentItem item)
			{
				Browser.OpenAsync(item.Url, BrowserLaunchMode.SystemPreferred);
			}

			((ListView)sender).SelectedItem = null;
		}
	}
}
