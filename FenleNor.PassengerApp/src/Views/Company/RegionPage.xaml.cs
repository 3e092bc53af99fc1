/*
 * Shows a list of regions to pick from, with a search bar that can be shown or hidden and an
 * optional tag filter. BindingContext is a RegionsViewModel, filled either with placeholder items
 * while loading or with a given region list, where the item whose Id matches the region in
 * settings is marked selected. On each appearance the page subscribes to "SelectionChanged" to
 * refresh item selection, and on its first appearance it fetches the regions: a single region is
 * stored and skipped past, otherwise the list is rebuilt. OnDisappearing removes the subscription
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dralenix.App;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Account;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegionPage : ContentPage
    {
        /// <summary>
        /// Region from settings, compared as an Id string with each item's Id to choose the
        /// selected item.
        /// </summary>
        RegionModel region;

        /// <summary>
        /// Valid only once a constructor has set BindingContext to a RegionsViewModel.
        /// </summary>
        private RegionsViewModel ViewModel
        {
            get {
                return (RegionsViewModel)BindingContext;
            }
        }

        public RegionPage()
        {
            // Placeholder items and IsLoading stay in place until OnAppearing finishes and clears
            // IsLoading.
            BindingContext = new RegionsViewModel
            {
                IsLoading = true,
                Items = RegionItemViewModel.DummyList.ToObservableCollection()
            };
            // Must run before ToggleSearchBar, which reads the Searchbar element created from the
            // XAML.
            InitializeComponent();
            // With TranslationY at 0, this first toggle hides the bar: it moves to -100 and its
            // height becomes 0.
            ToggleSearchBar();
        }

        public RegionPage(IEnumerable<RegionModel> itemsList)
        {
            loadRegionsOnAppearing = true;
            region = App.Current.SettingsService.Region;

            var items = BaseRegionViewModel.List(itemsList).ToList();
            BindingContext = new RegionsViewModel
            {
                Items = items.ToObservableCollection()
            };
            foreach (var item in items)
            {
                // With no stored region the left side is null, so no item with a non-null Id is
                // selected.
                item.ItemSelected = region?.Id.ToString() == item.Id;
                if (item.ItemSelected)
                    ((RegionsViewModel)BindingContext).Selected = item;
            }
            InitializeComponent();
            ToggleSearchBar();
        }

        async void Filter_Clicked(object sender, System.EventArgs e)
        {
            // The modal gets the current tags and the current tag, and reports the choice through
            // SelectedItem.
            var modal = new GenericSelectModal(ViewModel.Tags.ToList(), ViewModel.SearchTag);
            modal.SelectedItem += Modal_SelectedItem;

            await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(modal));
        }

        private void Modal_SelectedItem(object sender, EventArgs e)
        {
            ViewModel.SearchTag = ((SelectModalEventArgs)e).SelectedItem;
        }

        private void ClearFilter_Tapped(object sender, System.EventArgs e)
        {
            ViewModel.SearchTag = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription made on every appearance, so handlers do not pile up.
            MessagingCenter.Unsubscribe<object>(this, "SelectionChanged");
        }

        bool loadRegionsOnAppearing = true;
        protected override async void OnAppearing()
        {
            MessagingCenter.Subscribe<object>(this, "SelectionChanged", (sender) =>
            {
                foreach (var item in ViewModel.Items)
                {
                    // Each item raises IsSelected so that bindings read the selection again.
                    item.RaisePropertyChanged(() => item.IsSelected);
                }
            });

            region = App.Current.SettingsService.Region;

            try
            {
                if (loadRegionsOnAppearing)
                {
                    // Cleared before the await, so a later appearance does not fetch again, even
                    // if this fetch fails.
                    loadRegionsOnAppearing = false;
                    var regions = await BaseRegionViewModel.GetRegions();
                    // With exactly one region, it is stored in settings and the user goes to the
                    // access code page when HasPin is true, or to HomePage otherwise.
                    if (regions.Items.Count() == 1)
                    {
                        var item = regions.Items.FirstOrDefault();
                        App.Current.SettingsService.Region = item;
                        if (item.HasPin == true) await App.Current.NavigationService.GoToAccessCodePage(item);
                        else await App.Current.MainPage.Navigation.PushAsync(new HomePage());

                        // Removing this page after navigation means going back skips the region
                        // list.
                        App.Current.MainPage.Navigation.RemovePage(this);
                    }
                    else
                    {
                        var items = BaseRegionViewModel.List(regions.Items).ToList();
                        foreach (var item in items)
                        {
                            item.ItemSelected = region?.Id.ToString() == item.Id;
                            if (item.ItemSelected)
                                ((RegionsViewModel)BindingContext).Selected = item;
                        }
                        ((RegionsViewModel)BindingContext).Items = items.ToObservableCollection();
                    }
                    // The Filter toolbar item is added only when there are at least two tags.
                    if (ViewModel.Tags.Count() > 1)
                    {
                        var toolbarItem = new ToolbarItem
                        {
                            Text = AppResources.Filter,
                            IconImageSource = new Dralenix.App.Converters.FontAwesomeConverter()
                                                            .Convert("fas, filter", null, Color.White, System.Globalization.CultureInfo.CurrentCulture) as ImageSource
                        };

                        toolbarItem.Clicked += Filter_Clicked;

                        ToolbarItems.Add(toolbarItem);
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors from the fetch or the navigation end up here, and IsLoading is still
                // cleared afterwards.
                await App.Current.HandleWebException(ex, ErrorResources.CannotFindRegion, ErrorResources.RegionTitle);
            }

            ViewModel.IsLoading = false;
        }

        void ShowHideSearchClicked(System.Object sender, System.EventArgs e)
        {
            ToggleSearchBar();
        }

        async void ToggleSearchBar()
        {
            // Switches between 0 (shown) and -100 (hidden). For example, from -100 the target
            // becomes 0, so the bar fades to 1, its height becomes 60 and it takes focus.
            var translationY = Searchbar.TranslationY == 0 ? -100 : 0;
            var visible = translationY == 0;
            // The animations are not awaited, so the height and focus change at once while the
            // animation runs.
            Searchbar.FadeTo(visible ? 1 : .5, 300);
            Searchbar.TranslateTo(0, translationY, 300, easing: Easing.CubicInOut);
            Searchbar.HeightRequest = visible ? 60 : 0;
            if (visible) Searchbar.Focus();
            else
            {
                Searchbar.Unfocus();
                // Hiding the bar also clears the search text, so the hidden bar leaves no search
                // behind.
                ViewModel.SearchString = "";
            }
        }
    }
}
