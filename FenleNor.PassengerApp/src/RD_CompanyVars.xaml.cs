/*
 * Code-behind for another resource dictionary; its XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RD_CompanyVars : Xamarin.Forms.ResourceDictionary
	{
		public RD_CompanyVars ()
		{
			InitializeComponent ();
		}
	}
}
