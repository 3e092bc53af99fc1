/*
 * A page whose cancel handler closes the topmost modal page, which need not be this page.
 */
using System;

using Dralenix.App.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageModal : ContentPage
    {
        public MessageModal()
        {
            InitializeComponent();
        }

        async void Cancel_Clicked(object sender, System.EventArgs e)
        {
            // Pops only when a modal page is on the stack, so with an empty modal stack the click
            // changes nothing.
            if (this.Navigation.ModalStack.Count > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }
    }
}
