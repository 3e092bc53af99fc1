/*
 * Shows the signed-in user's friends and, when built with a purchased ticket, lets the user gift
 * that ticket to one of them. Each constructor sets a FriendsViewModel with IsLoading true and
 * starts an unawaited friend load. OnAppearing clears IsLoading and subscribes to four
 * MessagingCenter messages under the "FriendsViewModel" subscriber, and OnDisappearing removes
 * them. Each handler returns early while IsLoading is true; otherwise it authenticates, calls the
 * API, and then reloads the list or pops navigation. AddFriend collects a new friend through a
 * form and passes it to the view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.ViewModels.Account;
using Microsoft.AppCenter.Analytics;
using FenleNor.PassengerApp.Views.Components;
using Dralenix.App.Extensions;
using Dralenix.App.ViewModels.Tickets;
using Dralenix.App.Behaviors;

namespace FenleNor.PassengerApp.Views.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FriendsPage : ContentPage
	{
		/// <summary>
		/// Casts the binding context, so every member below depends on a constructor having set a
		/// FriendsViewModel first.
		/// </summary>
		private FriendsViewModel ViewModel => BindingContext as FriendsViewModel;

		public FriendsPage()
		{
			Title = "Friends And Family";
			// The view model is set before GetFriends because GetFriends writes through ViewModel;
			// IsLoading true makes the message handlers ignore messages until OnAppearing runs.
			BindingContext = new FriendsViewModel { IsLoading = true };

			// Not awaited: the constructor continues after the first await, and Items is filled
			// later.
			GetFriends();

			InitializeComponent();

		}
		public FriendsPage(TicketPurchasedViewModel t)
		{
			Title = "Gift ticket to";
			// The ticket kept on the view model is what turns this page into the gift-recipient
			// picker.
			BindingContext = new FriendsViewModel { IsLoading = true, Ticket = t };

			GetFriends();

			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			ViewModel.IsLoading = false;

			// Subscribing on each appearance is balanced by the unsubscribes in OnDisappearing, so
			// repeated visits do not stack handlers.
			SubscribeToModelEvents();
		}

		private async void GetFriends()
		{
			try
			{
				ViewModel.IsBusy = true;
				await App.Current.AuthenticationManager.EnsureAuthenticated(true);

				App.Current.SettingsService.SavedFriendDate = null;
				App.Current.SettingsService.SavedFriends = null;

				 List<Friend> friends = await App.Current.DataManagementService.Friends("a");
				ViewModel.Items = null;
				ViewModel.Items = friends.ToObservableCollection();
			}
			catch (Exception e)
			{
				await App.Current.HandleWebException(e, "Unable to remove", "");
			}
			finally
			{
				// Runs on success and failure, so the busy flag is always cleared.
				ViewModel.IsBusy = false;
			}
		}

		private void SubscribeToModelEvents()
		{
			MessagingCenter.Subscribe<string>("FriendsViewModel", "FriendsRefresh", (sender) =>
			{
				GetFriends();
			});
			MessagingCenter.Subscribe<string, int>("FriendsViewModel", "FriendDeleted", async (sender, friendId) =>
			{
				// A message that arrives while an operation is in progress is dropped, not queued.
				if (!ViewModel.IsLoading)
				{
					try
					{
						ViewModel.IsLoading = true;
						await App.Current.AuthenticationManager.EnsureAuthenticated(true);
						await App.Current.TelraVoApiService.DeleteFriend(App.Current.SettingsService.AuthAccessToken, friendId);

						// Cleared before the reload and modal; the finally block clears it again
						// if an exception skips this line.
						ViewModel.IsLoading = false;
						// Not awaited, so the success modal shows while the list reloads.
						GetFriends();
						await Modal.Success("Success", "Friend removed!");
					}
					catch (Exception e)
					{
						await App.Current.HandleWebException(e, "Unable to remove", "");
					}
					finally
					{
						ViewModel.IsLoading = false;
					}
				}

			});

			MessagingCenter.Subscribe<string, Friend>("FriendsViewModel", "FriendAdded", async (sender, friend) =>
			{
				if (!ViewModel.IsLoading)
				{
					try
					{
						ViewModel.IsLoading = true;
						await App.Current.AuthenticationManager.EnsureAuthenticated(true);

						await App.Current.TelraVoApiService.CreateFriend(App.Current.SettingsService.AuthAccessToken, friend.EmailAddress, friend.FirstName, friend.LastName);

						ViewModel.IsLoading = false;
						GetFriends();
						await Modal.MessageWithClose("Friend added!", "You have successfully added a Friend to your account. \n\n You can now use the ticket gifting option to order tickets and gift them to users connected to your account.", "OK", "avatar", null);
					}
					catch (Exception e)
					{
						await App.Current.HandleWebException(e, "Unable to add", "");
					}
					finally
					{   
						ViewModel.IsLoading = false;
					}
				}
			});

			MessagingCenter.Subscribe<string, Tuple<string, Friend>>("FriendsViewModel", "TicketGifted", async (sender, val) =>
			{
				if (!ViewModel.IsLoading)
				{
					try
					{
						ViewModel.IsLoading = true;
						await App.Current.AuthenticationManager.EnsureAuthenticated(true);

						// Item1 is passed straight to Gift, and Item2's FriendId names the
						// recipient.
						await App.Current.TelraVoApiService.Gift(App.Current.SettingsService.AuthAccessToken, val.Item1, val.Item2.FriendId);
						// The cached ticket list is cleared so the gifted ticket is not shown from
						// stale data.
						App.Current.DataManagementService.ClearMyTicketsCache();

						ViewModel.IsLoading = false;
						await Modal.MessageWithClose($"Your ticket has been gifted to {val.Item2.FirstName} {val.Item2.LastName}!", "Your recipient will be notified via email and will be provided instructions to activate their tickets.", "OK", "ic_gift_64_colour", null);

						// Runs only after the awaited message modal's task completes.
						await Navigation.PopToRootAsync();
					}
					catch (Exception e)
					{
						await App.Current.HandleWebException(e, "Unable to gift", "");
					}
					finally
					{
						ViewModel.IsLoading = false;
					}
				}
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// The generic arguments must match those used in Subscribe, or the handler stays
			// registered.
			MessagingCenter.Unsubscribe<string>("FriendsViewModel", "FriendsRefresh");
			MessagingCenter.Unsubscribe<string, int>("FriendsViewModel", "FriendDeleted");
			MessagingCenter.Unsubscribe<string, Friend>("FriendsViewModel", "FriendAdded");
			MessagingCenter.Unsubscribe<string, Tuple<string, Friend>>("FriendsViewModel", "TicketGifted");
		}

		async void AddFriend(object sender, EventArgs e)
		{
			try
			{
				// A blank friend is bound to the form before it opens, so each new form starts
				// empty.
				ViewModel.NewFriend = new ObservableFriend { FirstName = "", LastName = "", EmailAddress = "" };
				await AddFriendForm.CustomForm("Add a friend", $"Add a friend or family member to your account to gift them a ticket.", "ic_user_add_64_colour");
				
				await ViewModel.AddCommanddAsync(ViewModel.NewFriend.ToFriend());

			}
			catch (Exception ex)
			{
				// A "Cancelled" message is taken as the user closing the form, so nothing is
				// added.
				if (ex.Message == "Cancelled")
				{
					// IGNORE
				}
			}
		}
	}
}
