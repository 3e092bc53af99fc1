using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Code.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RD_Icons : ResourceDictionary
    {
    }
}
