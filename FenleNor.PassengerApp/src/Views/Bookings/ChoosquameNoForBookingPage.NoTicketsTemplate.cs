/*
 * Supplies a data template that renders a padded label with the localized no-tickets text, styled
 * through the NoItems style class.
 */
using System.Collections.Generic;
using Humanizer;
using Dralenix.App;
using Dralenix.App.Resources;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        private DataTemplate CreateNoTicketsTemplate()
        {
            // The factory lambda runs on each instantiation, so every use gets a new Label.
            return new DataTemplate(() => new Label
            {
                Text = AppResources.NoTicketsFound,
                Padding = new Thickness(10),
                StyleClass = new List<string> { "NoItems" }
            });
        }
    }
}
