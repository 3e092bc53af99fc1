/*
 * Lists the configured companies as items, marks the one matching the current company's Id, and
 * selects it before the XAML loads; appearing clears the loading flag.
 */
using System.Collections.Generic;
using System.Linq;
using Dralenix.App;
using Dralenix.App.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.ViewModels;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyPage : ContentPage
    {
        CompanysViewModel ViewModel => (CompanysViewModel)BindingContext;

        public CompanyPage ()
        {
            var vm = CompanysViewModel.List(App.Current.AppConfiguration.Companys).ToList();
            CompanyItemViewModel selected = null;

            foreach (var item in vm)
            {
                // With no current company the null-conditional gives null and nothing matches;
                // with duplicate Ids the last match is selected.
                item.ItemSelected = (App.Current.CompanyConfiguration?.Id == item.Id);

                if (item.ItemSelected)
                    selected = item;
            }

            BindingContext = new CompanysViewModel
            {
                Items = vm.ToObservableCollection()
            };

            // ViewModel casts BindingContext, so Selected can only be set after the assignment
            // above.
            if (selected != null)
                ViewModel.Selected = selected;

            InitializeComponent ();
        }

        protected override async void OnAppearing()
        {
            ViewModel.IsLoading = false;
        }
    }
}
