/*
 * Loads up to ten tweets for a handle and opens a tapped item's link outside the app. The
 * constructors bind a placeholder view model flagged as loading. OnAppearing fetches only while
 * that flag is set, then swaps in a SocialUpdatesViewModel. On failure it shows an error and
 * clears the flag, so later appearances do not retry.
 */
using FenleNor.PassengerApp.Views.Components;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.Core.ViewModels;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SocialUpdatesPage : ContentPage
    {
        public SocialUpdatesPage()
        {
            BindingContext = new BaseViewModelExtendable { IsLoading = true };

            InitializeComponent();
        }

        private string twitterHandle;

        public SocialUpdatesPage(string twitterHandle)
        {
            this.twitterHandle = twitterHandle;

            BindingContext = new BaseViewModelExtendable { IsLoading = true };

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // After a failed fetch this flag is false, so the error is not shown again when the
            // page reappears.
            if (((BaseViewModelExtendable)BindingContext).IsLoading)
            {
                try
                {
                    var tweets = await App.Current.TelraVoApiService.GetTweetsByHandle(twitterHandle, 10);
                    BindingContext = new SocialUpdatesViewModel(tweets.Objects.ToList());
                }
                catch
                {
                    //Page not loaded and there was an error
                    await App.Current.DisplayErrorMessage(ErrorResources.TwitterFeedTitle, ErrorResources.TwitterFeed, "");
                    ((BaseViewModelExtendable)BindingContext).IsLoading = false;
                }
            }
            
            base.OnAppearing();
        }

        private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (ListItemModel)e.SelectedItem;

            // Setting SelectedItem to null below raises this event again with a null item, which
            // returns here.
            if (item == null)
                return;

            ((ListView)sender).SelectedItem = null;

            // item.Url must be an absolute URI, or the Uri constructor throws.
            Device.OpenUri(new Uri(item.Url));
        }
    }
}
