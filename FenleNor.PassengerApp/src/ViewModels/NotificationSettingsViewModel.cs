/*
 * Builds the passenger app's notification settings screen and keeps the locally saved subscription
 * list in step with the server's notification groups. GetSubsAsync assembles the full list of
 * subscribable items: a network-wide entry, then services, then regions. GetMySubsAsync fills the
 * user's own list from the saved settings or, when forced, from the server through
 * UpdateLocalSubscriptions. The subscribe and unsubscribe commands call the API, rewrite
 * SavedSubscriptions, and then rebuild both MyItems and Items from that saved list.
 * SavedSubscriptions in the settings service is therefore the shared state that decides which
 * items show as subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.Views;
using Dralenix.App;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Notifications;
using Xamarin.Forms;
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.Api.Response.TelraVo;

using Dralenix.App.Services.Models.ApiV2.Response;



using Dralenix.App.Services.Models.ApiV2.Request;

namespace FenleNor.PassengerApp.ViewModels
{
    public class NotificationSettingsViewModel : BaseNotificationSettingsViewModel
    {
        /// <summary>
        /// Display name of the network-wide entry. GetSubsAsync and UpdateLocalSubscriptions both
        /// build that entry with this name and the key "anything", so the two copies match when
        /// they are compared.
        /// </summary>
        const string NetworkHeader = "General notifications";

        /// <summary>
        /// Opens the device settings page for this app's package, where notification permissions
        /// are managed outside the app.
        /// </summary>
        public override void OpenAppSettingsCommandAsync()
        {
            App.Current.NativeServices.LaunchSettingsApp(AppInfo.PackageName);
        }

        /// <summary>
        /// Marks the item subscribed before the API call, then appends it to the saved list once
        /// the call returns. The list is read, changed and written back as a whole, because
        /// SettingsService only exposes the list through its property.
        /// </summary>
        public static async Task Subscribe(SubscriptionItem item)
        {
            item.IsSubscribed = true;
            await App.Current.TelraVoApiService.NotificationSubscribeToGroupAsync(App.Current.AuthenticationManager.AuthAccessToken, item.Key, item.Type);
            List<SubscriptionItem> existing = App.Current.SettingsService.SavedSubscriptions;
            existing.Add(item);
            App.Current.SettingsService.SavedSubscriptions = existing;
        }

        /// <summary>
        /// Mirrors Subscribe. The saved entry is matched on Key and Type together, so every entry
        /// with that pair is dropped whatever its display name.
        /// </summary>
        public static async Task UnSubscribe(SubscriptionItem item)
        {
            item.IsSubscribed = false;
            await App.Current.TelraVoApiService.NotificationUnSubscribeToGroupAsync(App.Current.AuthenticationManager.AuthAccessToken, item.Key, item.Type);
            List<SubscriptionItem> existing = App.Current.SettingsService.SavedSubscriptions;
            existing.RemoveAll(x => x.Key == item.Key && x.Type == item.Type);
            App.Current.SettingsService.SavedSubscriptions = existing;
        }

        /// <summary>
        /// After the API change, MyItems is reloaded from the saved list and Items has its
        /// IsSubscribed flags recomputed, so both lists show the new state. Failures are sent
        /// through MessagingCenter under the "Error" message, and IsLoading is cleared in every
        /// case.
        /// </summary>
        public override async void UnsubscribeCommandAsync(SubscriptionItem item)
        {
            var authenticated = await App.Current.AuthenticationManager.EnsureAuthenticated(true);
            if (authenticated)
            {
                try
                {
                    this.IsLoading = true;
                    await UnSubscribe(item);
                    this.MyItems = App.Current.SettingsService.SavedSubscriptions.ToObservableCollection();
                    this.Items = SetIsSubscribed(this.Items.ToList()).ToObservableCollection();

                }
                catch (Exception e)
                {
                    MessagingCenter.Send(nameof(NotificationSettingsViewModel), "Error", App.Current.GetTelraVoApiWebExceptionMessage(e.Message, e.Message));
                }
                finally
                {
                    this.IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Same flow as UnsubscribeCommandAsync, but calling Subscribe. EnsureAuthenticated(true)
        /// must succeed first; otherwise nothing changes.
        /// </summary>
        public override async void SubscribeCommandAsync(SubscriptionItem item)
        {
            var authenticated = await App.Current.AuthenticationManager.EnsureAuthenticated(true);
            if (authenticated)
            {
                try
                {
                    this.IsLoading = true;
                    await Subscribe(item);
                    this.MyItems = App.Current.SettingsService.SavedSubscriptions.ToObservableCollection();
                    this.Items = SetIsSubscribed(this.Items.ToList()).ToObservableCollection();
                }
                catch (Exception e)
                {
                    MessagingCenter.Send(nameof(NotificationSettingsViewModel), "Error", App.Current.GetTelraVoApiWebExceptionMessage(e.Message, e.Message));
                }
                finally
                {
                    this.IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Chooses the opposite of the item's current state. Both commands are async void, so this
        /// method returns before the API call finishes.
        /// </summary>
        public override async void ToggleSubscribeCommandAsync(SubscriptionItem item)
        {
            if (item.IsSubscribed == true)
            {
                UnsubscribeCommandAsync(item);
                return;
            }

            SubscribeCommandAsync(item);


        }

        public override async void GetSubsAsync(bool force = false)
        {
            try
            {

                //Get the regions and services
                this.IsRefreshing = true;
                // The region and service requests are started together and awaited with WhenAll.
                // Reading .Result afterwards does not block. Services are looked up for the region
                // currently stored in settings.
                var regionTask = BaseRegionViewModel.GetRegions();
                var serviceTask = App.Current.DataManagementService.GetServicesForRegionAsync(App.Current.SettingsService.Region.Id);
                await Task.WhenAll(regionTask, serviceTask);

                //Create objects using a common entry point so that we have a consistant key and type push
                var regions = regionTask.Result.Items.Select(x => new SubscriptionItem(x.DisplayName, x.Name, AppNotificationActionEnum.Region));
                // Services use VehicleMonitoringCode as their key, while regions use Name;
                // DisplayName or Name only serves as the label.
                var services = serviceTask.Result.Items.Select(x => new SubscriptionItem(x.Name, x.VehicleMonitoringCode, AppNotificationActionEnum.Service));
                //order the all the items
                var allItems = new List<SubscriptionItem>() { new SubscriptionItem(NetworkHeader, "anything", AppNotificationActionEnum.All_Notifications) }.Concat(services).Concat(regions).ToList();
                //Set the viewmodel collection
                this.Items = SetIsSubscribed(allItems).ToObservableCollection();
            }
            catch (Exception e)
            {
                MessagingCenter.Send(nameof(NotificationSettingsViewModel), "Error", App.Current.GetTelraVoApiWebExceptionMessage(e.Message, e.Message));
            }
            finally
            {
                this.IsRefreshing = false;
            }
        }

        /// <summary>
        /// Changes the passed items in place and returns the same list. Subscribed state comes from
        /// List.Contains, so it depends on how SubscriptionItem defines equality. If nothing is
        /// saved yet, the flags are left as they are.
        /// </summary>
        private static List<SubscriptionItem> SetIsSubscribed(List<SubscriptionItem> items)
        {
            List<SubscriptionItem> cached = App.Current.SettingsService.SavedSubscriptions;
            if (cached != null)
            {
                foreach (SubscriptionItem i in items)
                {
                    i.IsSubscribed = cached.Contains(i);
                }
            }
            return items;
        }

        /// <summary>
        /// Only a forced call reaches the server. If force is true but authentication fails, the
        /// method falls through to the cached path below.
        /// </summary>
        public override async void GetMySubsAsync(bool force = false)
        {
            if (force && await App.Current.AuthenticationManager.EnsureAuthenticated(true))
            {
                try
                {
                    this.IsRefreshing = true;
                    //Get data from API and create list
                    await UpdateLocalSubscriptions();
                    //set the list
                    this.MyItems = App.Current.SettingsService.SavedSubscriptions.ToObservableCollection();
                    //refresh the subscribed state of the items
                    this.Items = SetIsSubscribed(this.Items?.ToList() ?? new List<SubscriptionItem>()).ToObservableCollection();
                }
                catch (Exception e)
                {
                    MessagingCenter.Send(nameof(NotificationSettingsViewModel), "Error", App.Current.GetTelraVoApiWebExceptionMessage(e.Message, e.Message));
                }
                finally
                {
                    this.IsRefreshing = false;
                }

                return;
            }


            // Cached path: if nothing has been saved, MyItems keeps its previous value.
            List<SubscriptionItem> existing = App.Current.SettingsService.SavedSubscriptions;
            if (existing != null)
            {
                this.MyItems = existing.ToObservableCollection();
            }
        }

        /// <summary>
        /// Load the values back to app settings
        /// </summary>
        public async static Task UpdateLocalSubscriptions()
        {
            //Get them from the API
            var data = await App.Current.TelraVoApiService.NotificationSubscriptionsAsync(App.Current.AuthenticationManager.AuthAccessToken);

            //Convert them from NotificationListItem to SubscriptionItem
            var converted = data.Objects.Where(x => !string.IsNullOrEmpty(x.EndpointToken)).Select(x => new SubscriptionItem(x.GroupName, x.GroupName, x.Action));


            //Search the IEnumerable for the itesm in the network group
            var networkDataFound = converted.FirstOrDefault(x => x.Type == AppNotificationActionEnum.All_Notifications);
            // The server's network-wide entry is swapped for one built with NetworkHeader and
            // "anything", so it matches the entry GetSubsAsync puts at the top of Items.
            if (networkDataFound != null)
            {
                var convertedList = converted.ToList();
                //if exists, remove it
                convertedList.Remove(networkDataFound);
                //re add it with the assured display name
                var item = new SubscriptionItem(NetworkHeader, "anything", AppNotificationActionEnum.All_Notifications);
                convertedList.Add(item);
                converted = convertedList;
            }



            //Duplicate filtering eg service subs and all items are now the same
            List<SubscriptionItem> newCache = App.Current.SettingsService.SavedSubscriptions.Where(x => converted.Contains(x)).Concat(converted).Distinct().Where(x => !String.IsNullOrEmpty(x.Name)).ToList();


            // newCache is built from saved items that also appear in the server list, followed by
            // the server list itself. Distinct keeps the first of any equal items, so a saved copy
            // wins over its server-built duplicate. Saved items missing from the server list drop
            // out, and entries with an empty Name are removed.
            App.Current.SettingsService.SavedSubscriptions = newCache;
        }
    }
}
