/*
 * Binds the page to a new SaveExtraDetailsViewModel and, on the page's first appearance only, asks
 * that view model to run its save command.
 */
namespace FenleNor.PassengerApp.Views.Registration
{
	using global::System;
	using global::System.Collections.Generic;
	using global::Xamarin.Forms;
	using global::Xamarin.Forms.Xaml;

	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SaveExtraDetailsPage : global::Xamarin.Forms.ContentPage
	{
		private global::FenleNor.PassengerApp.Services.SaveExtraDetailsViewModel ViewModel
		{
			get
			{
				return (global::FenleNor.PassengerApp.Services.SaveExtraDetailsViewModel)this.BindingContext;
			}
		}

		/// <summary>
		/// Cleared on the first OnAppearing so later reappearances of this page instance don't
		/// start the save again.
		/// </summary>
		bool initialLoad = true;

		public SaveExtraDetailsPage()
		{
			// The ViewModel property casts BindingContext back to this type, so it relies on this
			// assignment.
			this.BindingContext = new global::FenleNor.PassengerApp.Services.SaveExtraDetailsViewModel();
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (initialLoad)
			{
				initialLoad = false;
				ViewModel.SaveCommandAsync();
			}
		}
	}
}
