/*
 * Code-behind for a resource dictionary filled from its XAML when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RD_DefaultVars : Xamarin.Forms.ResourceDictionary
	{
		public RD_DefaultVars ()
		{
			InitializeComponent ();
		}
	}
}
