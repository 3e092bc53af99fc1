/*
 * Resource dictionary backed by compiled XAML; its constructor fills it from that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RD_Icons : ResourceDictionary
    {
        public RD_Icons()
        {
            InitializeComponent();
        }
    }
}
