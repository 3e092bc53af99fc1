/*
 * Xamarin.Forms content view with no logic of its own; its XAML supplies the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
	public partial class AffectedServiceTemplate : ContentView
	{
		public AffectedServiceTemplate()
		{
			// Builds the XAML-declared children; omitting this leaves the view empty.
			InitializeComponent();
		}
	}
}
