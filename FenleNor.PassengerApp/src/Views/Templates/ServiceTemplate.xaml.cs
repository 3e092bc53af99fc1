/*
 * Code-behind for a content view whose constructor loads its layout from the paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
    public partial class ServiceTemplate : ContentView
    {
        public ServiceTemplate()
        {
            InitializeComponent();
        }
    }
}
