/*
 * Lists ticket groups and lets the user open or join one. GetGroups loads the list into the
 * inherited Items. The join commands authenticate, call the ticketing service with the stored
 * access token, and then swap the returned group into Items in place, leaving the other entries as
 * they are.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Extensions;
using Xamarin.Forms;
using Dralenix.App.Services.Models.Api.Response;
using FenleNor.PassengerApp.Views.Tickets;

namespace FenleNor.PassengerApp.ViewModels
{
    public class GroupTicketsViewModel : Dralenix.App.ViewModels.Tickets.GroupTicketsViewModel
    {
        /// <summary>
        /// Each read of these command properties builds a new Command instance. 'new' hides the
        /// base class members of the same name.
        /// </summary>
        public ICommand GetGroupTickets_Command => new Command(async () => await GetGroups(true));

        public new ICommand ViewTicket_Command => new Command<int>(async groupId =>
        {
            IsBusy = true;

            await App.Current.MainPage.Navigation.PushAsync(new TicketsPage(groupId));

            IsBusy = false;
        });

        public new ICommand RequestAccess_Command => new Command<int>(async groupId =>
        {
            try
            {
                IsLoading = true;

                await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                var group = await App.Current.TelraVoApiService.TicketingService.JoinGroupByRequest(
                    App.Current.SettingsService.AuthAccessToken, groupId);

                // First throws when no item has the returned Id, and the catch below passes that
                // to HandleWebException like any web error.
                var index = Items.First(x => x.Id == group.Id);
                // Assigning by index replaces that one entry rather than rebuilding the list.
                Items[Items.IndexOf(index)] = group;
            }
            catch (Exception e)
            {
                await App.Current.HandleWebException(e);
            }
            finally
            {
                IsLoading = false;
            }
        });

        public new ICommand RequestAccessByCode_Command => new Command<int>(async groupId =>
        {
            try
            {
                IsLoading = true;

                await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                // Works like the request path, but also passes the inherited Code with the group
                // id.
                var group = await App.Current.TelraVoApiService.TicketingService.JoinGroupByCode(
                    App.Current.SettingsService.AuthAccessToken, groupId, Code);

                var index = Items.First(x => x.Id == group.Id);
                Items[Items.IndexOf(index)] = group;
            }
            catch (Exception e)
            {
                await App.Current.HandleWebException(e);
            }
            finally
            {
                IsLoading = false;
            }
        });

        public async Task GetGroups(bool forceRefresh = false)
        {
            try
            {
                // A forced refresh clears the saved group tickets before loading. Only this path
                // sets IsBusy, though the finally clears it either way.
                if (forceRefresh)
                {
                    IsBusy = true;

                    App.Current.SettingsService.SavedGroupTickets = null;
                }

                var result = await App.Current.DataManagementService.GetGroups(true);
                // Replaces the whole collection, so any in-place swaps made by the join commands
                // are discarded.
                Items = result.Objects.ToObservableCollection();
            }
            catch (Exception e)
            {
                await App.Current.HandleWebException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
