/*
 * Shows a modal page whose title, message and button text come from a view model set as its
 * binding context, and closes itself from a click handler; also defines event arguments carrying a
 * selected string.
 */
using Dralenix.App.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.ViewModels;

namespace FenleNor.PassengerApp.Views.Templates
{
    public class SelectModalEventArgs : EventArgs
    {
        public string SelectedItem { get; set; }

    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericTextModal : ContentPage
    {

        public GenericTextModal(string Title, string Message, string Button)
        {
            this.BindingContext = new GenericTextModalViewModel
            {
                Title = Title,
                Message = Message,
                Button = Button
            };
            InitializeComponent();
        }
        async void Cancel_Clicked(object sender, EventArgs e)
        {

            // Pops only when a modal page is on the stack; otherwise the click does nothing.
            if ((this.Navigation.ModalStack.Count > 0))
            {
                await this.Navigation.PopModalAsync();
            }

        }
    }
}
