/*
 * Sets up the private-residence part of academic accommodation registration: the page binds to a
 * view model that defaults the answer to "No" and shows a notice when "Yes" is picked.
 */
using System;
using FenleNor.PassengerApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcademicAccommodationDetailsPage : ContentPage
    {
        private ExtraAcademicAccommodationDetailsViewModel ViewModel => (ExtraAcademicAccommodationDetailsViewModel) BindingContext;

        public AcademicAccommodationDetailsPage()
        {
            // Assigned before InitializeComponent, so bindings built from the XAML resolve against
            // this view model from the start.
            BindingContext = new ExtraAcademicAccommodationDetailsViewModel
            {
                PrivateResidence = "No"
            };
            
            InitializeComponent();
        }

        private async void Picker_SelectedIndexChanged_Private(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker != null)
            {
                var value = picker.SelectedItem as string;

                // Lowercasing makes "Yes" or "YES" match, and a null selection shows nothing.
                if (value != null && value.ToLower() == "yes")
                {
                    // Any failure showing the notice is swallowed, so it cannot escape this async
                    // void handler.
                    try
                    {
                        await PrivateResidenceMessage.CustomForm("Please note", "", null, null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
