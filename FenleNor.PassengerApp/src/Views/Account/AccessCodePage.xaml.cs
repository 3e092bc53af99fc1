/*
 * Builds the access code page and binds it to an AccessCodeViewModel, optionally passing a
 * RegionModel to it.
 */
using System.Diagnostics.CodeAnalysis;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessCodePage : ContentPage
    {
        /// <summary>
        /// Set only by the RegionModel constructor; null when the parameterless constructor is
        /// used.
        /// </summary>
        private RegionModel region;

        public AccessCodePage()
        {
            InitializeComponent();
            BindingContext = new AccessCodeViewModel();
        }

        public AccessCodePage(RegionModel r)
        {
            region = r;
            InitializeComponent();
            // The view model gets the same region that is stored in the field.
            BindingContext = new AccessCodeViewModel(r);
        }
    }
}
