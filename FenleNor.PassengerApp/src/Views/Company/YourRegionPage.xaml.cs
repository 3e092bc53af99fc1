/*
 * Shows a list of regions to pick from, marking the region saved in the settings service as
 * selected. A constructor builds the view model from the saved region or from a given list. On
 * first appearing the page fetches regions from the server, rebuilds the items with the saved
 * selection marked, and adds a filter toolbar button when there are several tags. While the page
 * is visible, "SelectionChanged" messages refresh every item's IsSelected binding. A tag modal and
 * a sliding search bar narrow the list through the view model's SearchTag and SearchString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dralenix.App.Extensions;
using Dralenix.App.ViewModels;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.ViewModels;
using Dralenix.App.Resources;
using Dralenix.App.Converters;
using FenleNor.PassengerApp.Views.Templates;
using FenleNor.PassengerApp.Resources;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class YourRegionPage : ContentPage
    {
        RegionModel region;

        /// <summary>
        /// Casts the binding context that both constructors assign before InitializeComponent.
        /// </summary>
        YourRegionViewModel ViewModel => (YourRegionViewModel)BindingContext;

        public YourRegionPage()
        {
            region = App.Current.SettingsService.Region;

            var items = BaseRegionViewModel.List(region).ToList();
            BindingContext = new YourRegionViewModel()
            {
                Items = items.ToObservableCollection(),
                IsLoading = true
            };

            // Runs after BindingContext is set and before ToggleSearchBar, which needs the
            // Searchbar element this call creates.
            InitializeComponent();

            // With the bar at TranslationY 0, this hides it and clears the search string, so the
            // page opens with search collapsed.
            ToggleSearchBar();
        }

        public YourRegionPage(IEnumerable<RegionModel> itemsList)
        {
            // The field initializer already sets this to true, so both constructors fetch regions
            // on first appearing and replace these items.
            loadRegionsOnAppearing = true;
            region = App.Current.SettingsService.Region;
            var items = BaseRegionViewModel.List(itemsList).ToList();
            BindingContext = new YourRegionViewModel()
            {
                Items = items.ToObservableCollection()
            };

            foreach (var item in items)
            {
                // Compares ids as strings; with no saved region the left side is null, so no item
                // with a non-null Id is selected.
                item.ItemSelected = (region?.Id.ToString() == item.Id);
                if (item.ItemSelected)
                {
                    ViewModel.Selected = item;
                }
            }

            InitializeComponent();
        }

        async void Filter_Clicked(object sender, EventArgs e)
        {
            var modal = new GenericSelectModal(ViewModel.Tags.ToList(), ViewModel.SearchTag);
            // Each click creates a new modal and attaches this handler to it.
            modal.SelectedItem += Modal_SelectedItem;

            await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(modal));
        }

        void Modal_SelectedItem(object sender, EventArgs e)
        {
            // The tag picked in the modal becomes the view model's filter.
            ViewModel.SearchTag = ((SelectModalEventArgs)e).SelectedItem;
        }

        void ClearFilter_Tapped(object sender, EventArgs e)
        {
            ViewModel.SearchTag = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so repeated appearances do not stack
            // handlers.
            MessagingCenter.Unsubscribe<object>(this, "SelectionChanged");
        }

        bool loadRegionsOnAppearing = true;
        protected override async void OnAppearing()
        {
            MessagingCenter.Subscribe<object>(this, "SelectionChanged", sender =>
            {
                foreach (var item in ViewModel.Items)
                {
                    item.RaisePropertyChanged(() => item.IsSelected);
                }
            });

            region = App.Current.SettingsService.Region;

            try
            {
                if (loadRegionsOnAppearing)
                {
                    // Cleared before the fetch, so a failed request is not retried on later
                    // appearances.
                    loadRegionsOnAppearing = false;

                    var response = await BaseRegionViewModel.GetRegions();

                    var items = BaseRegionViewModel.List(response.Items).ToList();
                    foreach (var item in items)
                    {
                        item.ItemSelected = (region?.Id.ToString() == item.Id);
                        if (item.ItemSelected)
                        {
                            ViewModel.Selected = item;
                        }
                    }
                    ViewModel.Items = items.ToObservableCollection();

                    // The flag lets this run once per page, so the filter button is added at most
                    // once, and one tag or none gets no button.
                    if (ViewModel.Tags.Count() > 1)
                    {
                        var tagToolbarItem = new ToolbarItem()
                        {
                            Text = AppResources.Filter,
                            IconImageSource = (ImageSource)new FontAwesomeConverter().Convert("fas, filter", null, Color.White, CultureInfo.CurrentCulture)
                        };
                        tagToolbarItem.Clicked += Filter_Clicked;
                        ToolbarItems.Add(tagToolbarItem);
                    }
                }
            }
            catch (Exception e)
            {
                await App.Current.HandleWebException(e, ErrorResources.CannotGetRegion, ErrorResources.RegionTitle);
            }
            finally
            {
                // Runs on success and failure, so the loading indicator always stops.
                ViewModel.IsLoading = false;
            }
        }

        void ShowHideSearchClicked(object sender, EventArgs e)
        {
            ToggleSearchBar();
        }

        async void ToggleSearchBar()
        {
            // Example: at 0 the bar moves to -100 and hides, and at -100 it returns to 0 and shows
            // at height 60.
            var toggled = Searchbar.TranslationY == 0 ? -100 : 0;
            var visible = toggled == 0;
            // The animations are not awaited, so the height and focus change while they are still
            // running.
            Searchbar.FadeTo(visible ? 1 : 0.5, 300);
            Searchbar.TranslateTo(0, toggled, 300, Easing.CubicInOut);
            Searchbar.HeightRequest = visible ? 60 : 0;
            if (visible)
            {
                Searchbar.Focus();
            }
            else
            {
                Searchbar.Unfocus();
                // Hiding the bar also clears any typed search text.
                ViewModel.SearchString = "";
            }
        }
    }
}
