namespace FenleNor.PassengerApp.Views {
    
    
    /// <summary>
    /// ServiceUpdatesPage
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/Company/ServiceUpdates.xaml")]
    public partial class ServiceUpdatesPage : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
#line 1 "Views/Company/ServiceUpdates.xaml"
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ServiceUpdatesPage));
#line default
#line hidden
        }
    }
}
