/*
 * Code-behind for a resource dictionary whose entries are declared in paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RD_CompanyStyles : Xamarin.Forms.ResourceDictionary
	{
		public RD_CompanyStyles ()
		{
			InitializeComponent ();
		}
	}
}
