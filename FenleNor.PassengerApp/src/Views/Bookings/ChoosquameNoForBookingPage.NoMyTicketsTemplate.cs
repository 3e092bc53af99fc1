/*
 * Builds the empty-state template for a ticket list, a label showing the no-purchased-tickets text
 * that a data trigger switches to the no-claimed-tickets text. The trigger binds to a resource
 * found by key, looked up in the page's resources first and then the application's.
 */
using System.Collections.Generic;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        private DataTemplate CreateNoMyTicketsTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Text = AppResources.NoPurchasedTickets,
                    Padding = new Thickness(10),
                    StyleClass = new List<string> { "NoItems" }
                };

                // The resource is looked up each time the template creates a label, and the
                // trigger fires when that resource's value matches "True".
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(".", source: FindStaticResource("HasOnlyFrequameNo")),
                    Value = "True"
                };
                trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoClaimedTickets });
                label.Triggers.Add(trigger);

                return label;
            });
        }

        private object FindStaticResource(string key)
        {
            // A page-level entry takes precedence over an application-level entry with the same
            // key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // Neither dictionary has the key, so the binding gets a null source.
            return null;
        }
    }
}
