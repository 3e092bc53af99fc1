/*
 * Keeps the bound view model's busy flag in step with the page, and clears navigation on the app's
 * main NavigationPage, with modals closed before regular pages are popped.
 */
using System;
using Dralenix.App.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views
{
    public class BaseContentPage : ContentPage
    {
        public bool IsBusyCustom
        {
            // Reads false, and writes are dropped, when BindingContext is not a
            // BaseViewModelExtendable.
            get => BindingContext is BaseViewModelExtendable basePageViewModel && basePageViewModel.IsBusy;
            set
            {
                if (BindingContext is BaseViewModelExtendable basePageViewModel)
                {
                    basePageViewModel.IsBusy = value;
                }
            }
        }

		public async System.Threading.Tasks.Task NavigateToRoot(Page page)
		{
            Page r = _currentNavigationPage.Navigation.NavigationStack[0];
            // Putting the page below the old root makes it index 0, so the pops that follow remove
            // the old root as well.
            _currentNavigationPage.Navigation.InsertPageBefore(page, r);
			await PopToRootAsync();
		}
    
    public async System.Threading.Tasks.Task PopToRootAsync()
    {
        // Pop all modals first
        while (_currentNavigationPage.Navigation.ModalStack.Count > 0)
        {
            await _currentNavigationPage.Navigation.PopModalAsync(false);
        }
        while (_currentNavigationPage.CurrentPage != _currentNavigationPage.Navigation.NavigationStack[0])
        {
            await _currentNavigationPage.PopAsync(false);
        }
    }

        /// <summary>
        /// Looked up on every access from the current App's MainPage.
        /// </summary>
        NavigationPage _currentNavigationPage => (Application.Current as App).MainPage as NavigationPage;
    }
}
