/*
 * Adds to the tickets tabbed page a method whose only work is to run the base tabbed page's
 * appearing logic.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Dralenix.TelraVo.Models.ViewModels;
using Dralenix.TelraVo.Enumerations;
using Dralenix.App.Location;
using Dralenix.App.Services;
using Dralenix.App.Controls;
using Dralenix.Config.Models.Enumerations;
using FenleNor.PassengerApp.Resources.Languages;
using FenleNor.PassengerApp.ViewModels;

using Maps = Xamarin.Forms.Maps;

namespace FenleNor.PassengerApp.Views.Tickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// With no await in its body, it runs to completion synchronously before returning to its
        /// caller.
        /// </summary>
        async void InitTimer()
        {
            // The base call runs CustomTabbedPage's OnAppearing directly, bypassing any override
            // in this class.
            base.OnAppearing();
        }
    }
}
