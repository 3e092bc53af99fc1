/*
 * Shows a modal list of journey patterns for one direction, numbered from one, and reports the
 * tapped pattern to subscribers through MessagingCenter before closing itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.Resources;
using FenleNor.PassengerApp.ViewModels;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Xamarin.Essentials;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseJourneyModalPage : ContentPage
    {
        ChooseJourneyModalViewModel ViewModel => (ChooseJourneyModalViewModel)BindingContext;

        public ChooseJourneyModalPage(string direction, List<JourneyPattern> JourneyPatterns)
        {
            // The view model is built before InitializeComponent so the XAML bindings find it;
            // indices start at one, so three patterns become items 1, 2 and 3.
            BindingContext = new ChooseJourneyModalViewModel()
            {
                IsLoading = false,
                IsBusy = false,
                Direction = direction,
                Items = new System.Collections.ObjectModel.ObservableCollection<JourneyPatternIndex>(JourneyPatterns.Select((x, i) => new JourneyPatternIndex(i + 1, x)))
            };
            InitializeComponent();
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises it again with null, which
            // this check ignores.
            if (e.SelectedItem is null)
                return;

            MessagingCenter.Send(this, "Select_Journey", (JourneyPattern)e.SelectedItem);

            // Pops only when a modal page is open.
            if (Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();

            ((ListView)sender).SelectedItem = null;
        }
    }
}
