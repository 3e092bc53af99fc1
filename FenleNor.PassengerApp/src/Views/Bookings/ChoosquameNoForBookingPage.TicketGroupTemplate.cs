/*
 * Builds, in code, the view for one ticket group. A header holds an image beside the name and
 * content labels, followed by a list of fares and a terms button, all inside padded content. A
 * one-pixel separator comes last. Bindings without an explicit source resolve against the group
 * object set as the view's BindingContext.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Dralenix.App.Resources;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    [DesignTimeVisible(false)]
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        /// <summary>
        /// Each call creates a fresh view tree, so views are never shared between items.
        /// </summary>
        private object LoadTicketGroupTemplate()
        {
            var root = new StackLayout { Spacing = 0 };

            var content = new StackLayout { Padding = new Thickness(15) };

            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };

            var image = new Image { Aspect = Aspect.AspectFit, WidthRequest = 50 };
            // The bound Image value passes through the EnsureHttpConverter resource before it
            // becomes the image source.
            image.SetBinding(Image.SourceProperty, new Binding("Image", converter: (IValueConverter)GetResource("EnsureHttpConverter")));
            header.Children.Add(image);

            var texts = new StackLayout { Spacing = 0 };

            var nameLabel = new Label { StyleClass = new List<string> { "ListTitle", "Bold" } };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            texts.Children.Add(nameLabel);

            var contentLabel = new Label { StyleClass = new List<string> { "SubHeader" } };
            contentLabel.SetBinding(Label.TextProperty, "Content");
            texts.Children.Add(contentLabel);

            header.Children.Add(texts);
            content.Children.Add(header);

            var fares = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5 };
            fares.SetBinding(BindableLayout.ItemsSourceProperty, "Fares");
            // LoadFareTemplate is handed over as a factory, so each fare in Fares gets its own new
            // view.
            BindableLayout.SetItemTemplate(fares, new DataTemplate(LoadFareTemplate));
            content.Children.Add(fares);

            var termsButton = new Button
            {
                Text = AppResources.TermsAndConditions,
                StyleClass = new List<string> { "Text" },
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 35
            };
            // The path "." with a string source makes the converter receive "fas, info-circle",
            // with ColorPrimary as its parameter.
            termsButton.SetBinding(Button.ImageSourceProperty, new Binding(".",
                converter: (IValueConverter)GetResource("FontAwesomeConverter"),
                converterParameter: GetResource("ColorPrimary"),
                source: "fas, info-circle"));
            // The command is taken from the BindingContext of the element named CurrentPage rather
            // than from the group, while the group's Terms value goes as the parameter.
            termsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.TermsCommand", source: FindByName("CurrentPage")));
            termsButton.SetBinding(Button.CommandParameterProperty, "Terms");
            content.Children.Add(termsButton);

            root.Children.Add(content);

            // The separator sits in root outside the padded content, so it is not inset by the 15
            // padding.
            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)GetResource("ColorSeperator")
            };
            root.Children.Add(separator);

            return root;
        }
    }
}
