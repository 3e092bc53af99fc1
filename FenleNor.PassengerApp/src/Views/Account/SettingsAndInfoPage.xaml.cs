/*
 * Shows a settings and info page whose menu lists a notifications entry, unless authentication was
 * skipped, followed by one entry per document group fetched when the page first appears. Labels
 * show the app name, version, build and installed UI culture. Selecting an entry pushes either a
 * DocumentGroupPage for the fetched group with the same title, or a new instance of the entry's
 * TargetType. The shared IsLoading flag stops a second selection while a fetch or navigation is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using FenleNor.PassengerApp.Views.Notifications;
using FenleNor.PassengerApp.Views.Company;
using Dralenix.App;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Models;
using Dralenix.App.ViewModels.Account;
using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAndInfoPage : ContentPage
    {
        /// <summary>
        /// Stays null until GetDocuments succeeds, and Item_Selected reads document groups from it.
        /// </summary>
        DocumentsResponseModel docs;
        public SettingsAndInfoPage()
        {
            List<MasterDetailPageMenuItem> menuItems = new List<MasterDetailPageMenuItem>();
            if (!App.Current.AuthenticationManager.HasSkipped)
            {
                menuItems.Add(new MasterDetailPageMenuItem { Id = 1, Title = AppResources.MenuNotifications, SubTitle = AppResources.NotificationsManage, TargetType = typeof(NotificationSettingsPage) });
            }

            // Set before InitializeComponent so the XAML bindings find the view model, which the
            // ViewModel property casts back.
            BindingContext = new SettingsViewModel(menuItems);

            InitializeComponent();
            CompanyName.Text = AppInfo.Name;
            version.Text = AppInfo.VersionString;
            build.Text = AppInfo.BuildString;
            Culture.Text = CultureInfo.InstalledUICulture.Name;

        }

        /// <summary>
        /// Keeps the fetch to one per page instance, so coming back from a pushed page does not add
        /// the document entries again.
        /// </summary>
        bool firstLoad = true;

        protected override async void OnAppearing()
        {
            if (firstLoad)
            {
                firstLoad = false;
                // Not awaited, so errors are caught inside GetDocuments.
                GetDocuments();
            }

        }

        private async void GetDocuments()
        {
            try
            {
                ViewModel.IsLoading = true;

                docs = await App.Current.DataManagementService.GetDocumentsAsync();
                docs.Objects.ForEach(item =>
                {
                    // DocumentGroupItem marks the entry as a document group for Item_Selected.
                    MasterDetailPageMenuItem _menuItem = new MasterDetailPageMenuItem
                    { Title = item.Title, SubTitle = item.SubTitle, TargetType = typeof(DocumentGroupItem) };

                    ViewModel.MenuItems.Add(_menuItem);

                });


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                App.Current.HandleWebException(ex, "", ErrorResources.Error);
            }
            finally
            {
                // Runs even after a failure, so selections are not blocked.
                ViewModel.IsLoading = false;
            }
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterDetailPageMenuItem;
            if (item == null)
                return;

            if (!ViewModel.IsBusy && !ViewModel.IsLoading)
            {
                ViewModel.IsLoading = true;
                if (item.TargetType == typeof(DocumentGroupItem))
                {
                    // Find returns the first group with this title, so groups with the same title
                    // all open the first one.
                    var page = new DocumentGroupPage(docs.Objects.Find(x => x.Title == item.Title));

                    await Navigation.PushAsync(page);
                }
                else
                {
                    // The target page needs a parameterless constructor.
                    Page page = (Page)Activator.CreateInstance(item.TargetType);
                    await Navigation.PushAsync(page);
                }

                ViewModel.IsLoading = false;
            }

            //Deselect Item
            ((ListView)sender).SelectedItem = null;
        }

        private SettingsViewModel ViewModel => (SettingsViewModel)BindingContext;
    }
}
