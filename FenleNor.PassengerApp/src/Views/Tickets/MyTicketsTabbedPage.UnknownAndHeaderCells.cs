/*
 * Builds two list cells in code for the tickets page: a fixed text cell for tickets of an
 * unrecognized type, and a header cell whose grid and label change with the bound Heading value
 * through triggers. Resource values come from FindResource, which checks page resources before
 * application resources.
 */
using Dralenix.App.Resources;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Tickets {
    public partial class MyTicketsTabbedPage : global::Dralenix.App.Controls.CustomTabbedPage {

        /// <summary>
        /// Has no binding, so every such cell shows the same localized UnknownTicketType text.
        /// </summary>
        private object CreateUnknownTicketTypeCell() {
            var cell = new TextCell();
            cell.SetValue(TextCell.TextProperty, AppResources.UnknownTicketType);
            return cell;
        }

        private object CreateTicketHeaderCell() {
            var grid = new Grid();
            grid.StyleClass = new List<string> { "ListHeader" };
            // When Heading equals the PurchasedJustNow text, the grid background becomes white.
            // Otherwise the ListHeader style class applies unchanged.
            grid.Triggers.Add(new DataTrigger(typeof(Grid)) {
                Binding = new Binding("Heading"),
                Value = AppResources.PurchasedJustNow,
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding("Heading"));
            label.StyleClass = new List<string> { "ListHeader" };
            // The same Heading match also colors the label text with the ColorPrimary resource.
            label.Triggers.Add(new DataTrigger(typeof(Label)) {
                Binding = new Binding("Heading"),
                Value = AppResources.PurchasedJustNow,
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = FindResource("ColorPrimary") }
                }
            });
            // Both conditions must hold at once. The HasOnlyFrequameNo resource must compare equal
            // to "True", and Heading must be PurchasedJustNow. Only then is the bound heading text
            // replaced with ClaimedJustNow.
            label.Triggers.Add(new MultiTrigger(typeof(Label)) {
                Conditions = {
                    new BindingCondition {
                        // The free-only flag is the resource HasOnlyFrequameNo itself, not this
                        // cell's data.
                        Binding = new Binding(".", source: FindResource("HasOnlyFrequameNo")),
                        Value = "True"
                    },
                    new BindingCondition {
                        Binding = new Binding("Heading"),
                        Value = AppResources.PurchasedJustNow
                    }
                },
                Setters = {
                    new Setter { Property = Label.TextProperty, Value = AppResources.ClaimedJustNow }
                }
            });

            grid.Children.Add(label);

            var cell = new ViewCell();
            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Page resources win over application resources for the same key. If neither holds the
        /// key, this returns null, and the setter then receives null.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
