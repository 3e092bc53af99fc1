/*
 * Code-behind for a compiled-XAML ContentView whose constructor only loads the paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusStopCellTemplate : ContentView
	{
		public BusStopCellTemplate()
		{
            // Builds the children declared in XAML; without this call the view renders empty.
            this.InitializeComponent();
		}
    }
}
