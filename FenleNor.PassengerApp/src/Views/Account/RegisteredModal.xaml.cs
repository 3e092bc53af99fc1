/*
 * Shows a Xamarin.Forms modal page whose Cancel and Activate buttons each close it by popping the
 * top modal page, but only when the modal stack holds a page.
 */
using System;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisteredModal : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext holds another type, and yields null when none is set.
        /// </summary>
        DetailModel ViewModel => (DetailModel)this.BindingContext;

        public RegisteredModal()
        {
            InitializeComponent();                      
        }

        async void Cancel_Clicked(System.Object sender, System.EventArgs e)
        {
            // This check keeps PopModalAsync from being called on an empty modal stack.
            if (this.Navigation.ModalStack.Count > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }

        async void Activate_Clicked(System.Object sender, System.EventArgs e)
        {
            if (this.Navigation.ModalStack.Count > 0)
            {
                await this.Navigation.PopModalAsync();
            }
        }
    }
}
