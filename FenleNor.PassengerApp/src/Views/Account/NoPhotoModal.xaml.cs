/*
 * Modal page offering two choices: cancel just closes the modal, while activate first notifies
 * NoPhotoEvent subscribers and then closes it.
 */
using System;
using Dralenix.App.Events;
using Dralenix.App.Services.Models.Api.Response;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoPhotoModal : ContentPage
    {

        public event EventHandler<NoPhotoEvent> NoPhotoEvent;
        /// <summary>
        /// An explicit cast, so a BindingContext of any other type throws here.
        /// </summary>
        DetailModel ViewModel => (DetailModel)BindingContext;
        public NoPhotoModal()
        {
            InitializeComponent();
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Pops only when some modal is on the stack.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }
        async void Activate_Clicked(object sender, EventArgs e)
        {
            // Subscribers run before the pop; with none attached, nothing is raised.
            NoPhotoEvent?.Invoke(this, new NoPhotoEvent());
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }
        
    }
}
