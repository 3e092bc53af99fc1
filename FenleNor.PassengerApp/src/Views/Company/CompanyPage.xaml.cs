/*
 * Builds the company list page: each configured company becomes an item flagged when it is the
 * active one, and that item becomes the selection.
 */
using FenleNor.PassengerApp.ViewModels;
using Dralenix.App.Extensions;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyPage : ContentPage
    {
        CompanysViewModel ViewModel => (CompanysViewModel)BindingContext;

        public CompanyPage()
        {
            var vm = CompanysViewModel.List(App.Current.AppConfiguration.Companys).ToList();
            CompanyItemViewModel selected = null;

            foreach (var item in vm)
            {
                item.ItemSelected = App.Current.CompanyConfiguration?.Id == item.Id;

                if (item.ItemSelected)
                    selected = item;
            }

            // Selection is applied only after BindingContext exists, since the ViewModel property
            // reads it through a cast.
            BindingContext = new CompanysViewModel
            {
                Items = vm.ToObservableCollection()
            };

            if (selected != null)
                ViewModel.Selected = selected;

            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // Appearing only turns off the loading flag; the list itself is built once, in the
            // constructor.
            ViewModel.IsLoading = false;
        }
    }
}
