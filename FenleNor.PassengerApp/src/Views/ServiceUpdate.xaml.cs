using System;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceUpdatePage : ContentPage
	{
		ServiceUpdateViewModel ViewModel => (ServiceUpdateViewModel)BindingContext;

		public ServiceUpdatePage (ServiceUpdateViewModel viewModel)
		{
			BindingContext = viewModel;
			InitializeComponent ();
			// A null description becomes empty text before cleaning.
			UpdateContent.Source = HtmlContent.Source (CleanString (viewModel.Description ?? ""));
		}

		/// <summary>
		/// An update opened from a notification.
		/// </summary>
		public ServiceUpdatePage (ServiceUpdateItemModel serviceUpdate) : this (new ServiceUpdateViewModel (serviceUpdate))
		{
		}

		string CleanString (string v)
		{
			// Only this exact double-quoted attribute is removed; single-quoted variants stay.
			return v.Replace("target=\"_blank\"", "");
		}

		void UpdateContent_Navigating (object sender, WebNavigatingEventArgs args)
		{
			if (args.Url.StartsWith("file://"))
				return;

			Browser.OpenAsync (args.Url, BrowserLaunchMode.SystemPreferred);
			// Cancelling keeps the web view on the update.
			args.Cancel = true;
		}
	}
}
