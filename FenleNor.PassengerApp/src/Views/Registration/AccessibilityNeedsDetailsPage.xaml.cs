/*
 * Builds a Xamarin.Forms page that creates its own view model and binds the XAML-defined layout to
 * it.
 */
using Xamarin.Forms;

using FenleNor.PassengerApp.Services;
using GalroZo.Extensions;
using Humanizer;
using Dralenix.TelraVo.Models;
using FenleNor.PassengerApp.Extensions;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccessibilityNeedsDetailsPage : ContentPage
	{
		private ExtraAccessibilityNeedsDetailsViewModel ViewModel
		{
			get
			{
				// Throws InvalidCastException if BindingContext is replaced with another type, and
				// returns null if it is cleared.
				return (ExtraAccessibilityNeedsDetailsViewModel)BindingContext;
			}
		}


		public AccessibilityNeedsDetailsPage()
		{
			// Set before InitializeComponent so XAML bindings resolve against this view model as
			// they are built.
			BindingContext = new ExtraAccessibilityNeedsDetailsViewModel();

			InitializeComponent ();
		}
	}
}
