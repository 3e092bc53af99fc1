/*
 * Lets the user pick tickets for one booking leg at a time and carries the choices on to
 * confirmation. GetTicketsCommandAsync fetches tickets for all legs and keeps the inbound or
 * outbound set according to IsReturn. The add and remove commands edit the current leg's Tickets
 * and MyTickets lists. After each change, UpdateCounts copies that cart back onto the shown
 * tickets as IsInCart flags and per-fare counts. Confirm pushes another page of this kind while
 * legs remain, and otherwise opens the booking summary. The remaining classes wrap API ticket and
 * fare models for binding.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    using FenleNor.PassengerApp.Views.Bookings;
    using Dralenix.App;
    using Dralenix.App.Extensions;
    using Dralenix.App.Resources;
    using Dralenix.App.Services.Models.ApiV2.Request;
    using Dralenix.App.Services.Models.ApiV2.Response;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class ChoosquameNoForBookingViewModel : Dralenix.App.ViewModels.BaseViewModelExtendable
    {
        /// <summary>
        /// Both lists start visible; GetTicketsCommandAsync hides the purchasable list when the
        /// user already owns tickets for this leg.
        /// </summary>
        public ChoosquameNoForBookingViewModel()
        {
            ShowTickets = true;
            ShowMyTickets = true;
        }
        public bool IsReturn { get; set; }

        public List<BookingSummaryModel> Items { get; set; }

        /// <summary>
        /// IsReturn false picks the first leg and true picks the last; with a single leg both are
        /// the same item. First and Last throw on an empty Items.
        /// </summary>
        public BookingSummaryModel CurrentItem
        {
            get
            {
                if (IsReturn == false)
                    return Items.First();
                else
                    return Items.Last();
            }
        }

        public AvailablquameNo _Tickets { get; set; }

        public AvailablquameNo Tickets
        {
            get { return _Tickets; }
            set { _Tickets = value; RaisePropertyChanged(() => Tickets); }
        }

        public bool _ShowTickets { get; set; }

        public bool ShowTickets
        {
            get { return _ShowTickets; }
            set { _ShowTickets = value; RaisePropertyChanged(() => ShowTickets); }
        }

        public bool _ShowMyTickets { get; set; }

        public bool ShowMyTickets
        {
            get { return _ShowMyTickets; }
            set { _ShowMyTickets = value; RaisePropertyChanged(() => ShowMyTickets); }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ConfirmCommandAsync();
                });
            }
        }

        public ICommand TermsCommand
        {
            get
            {
                return new Command<string>((terms) =>
                {
                    // Sent with a string sender and the message name DisplayTerms; only a
                    // subscriber registered for that pair receives the terms text.
                    MessagingCenter.Send<string, string>("ChoosquameNoForBookingViewModel", "DisplayTerms", terms);
                });
            }
        }

        public ICommand AddMyTicketCommand
        {
            get
            {
                return new Command<MyTicket>((ticket) =>
                {
                    // Adds the owned ticket to the current leg as given; UpdateCounts then marks
                    // the matching shown ticket as in cart.
                    CurrentItem.MyTickets.Add(ticket);

                    UpdateCounts();
                });
            }
        }

        public ICommand RemoveMyTicketCommand
        {
            get
            {
                return new Command<MyTicket>((ticket) =>
                {
                    // Matching is by UniqueCode and only the first match is removed. A ticket that
                    // is not in the list leaves the list unchanged, but the counts are still
                    // refreshed.
                    var index = CurrentItem.MyTickets.FindIndex(x => x.UniqueCode == ticket.UniqueCode);

                    if (index >= 0)
                    {
                        CurrentItem.MyTickets.RemoveAt(index);
                    }

                    UpdateCounts();
                });
            }
        }

        public ICommand AddTicketCommand
        {
            get
            {
                return new Command<FareViewModel>((fare) =>
                {
                    // Takes the first available Ticket offering a fare with this Id and stores the
                    // pair; First throws if no ticket offers it. Tapping fare 7 twice adds two
                    // groups, and UpdateCounts then gives fare 7 a CountInCart of 2.
                    CurrentItem.Tickets.Add(new TicketFareGroup(Tickets.Tickets.First(x => x.Fares.Any(f => f.Id == fare.Id)), fare));

                    UpdateCounts();
                });
            }
        }

        public ICommand RemoveTicketCommand
        {
            get
            {
                return new Command<FareViewModel>((fare) =>
                {
                    // One tap removes one entry. With groups for fares [7, 7, 9], removing fare 7
                    // leaves [7, 9], and fare 7 then shows 1.
                    var index = CurrentItem.Tickets.FindIndex(x => x.Fare.Id == fare.Id);

                    if (index >= 0)
                    {
                        CurrentItem.Tickets.RemoveAt(index);
                    }

                    UpdateCounts();
                });
            }
        }

        /// <summary>
        /// Does nothing until every passenger on the current leg has a ticket. IsLoading is cleared
        /// once the next page is shown, so the page is usable again after going back.
        /// </summary>
        private async Task ConfirmCommandAsync(bool isRequestNow = false)
        {
            if (CurrentItem.AllPassengersHaveTicket() == false)
                return;

            IsLoading = true;

            // With two legs and IsReturn false, CurrentItem is the first leg, so another page is
            // pushed with true as its second argument. On a page whose IsReturn is true,
            // CurrentItem is the last leg, so the next confirm opens the summary.
            if (Items.Count() > 1 && CurrentItem != Items.Last())
            {
                await App.Current.MainPage.Navigation.PushAsync(new ChoosquameNoForBookingPage(Items, true));
            }
            else
            {
                await App.Current.MainPage.Navigation.PushAsync(new BookingSummaryToConfirmPage(Items));
            }

            IsLoading = false;
        }

        /// <summary>
        /// Requests tickets for every leg in one call but keeps only Inbound when IsReturn is set,
        /// and Outbound otherwise. On failure, HandleWebException gets an empty message and the
        /// generic Error title, and Tickets keeps its previous value.
        /// </summary>
        public async Task GetTicketsCommandAsync()
        {
            try
            {
                IsLoading = true;

                await App.Current.AuthenticationManager.EnsureAuthenticated(true);

                var input = Items.Select(x => BookingSummaryModel.Convert(x));

                var tickets = await App.Current.TelraVoApiService.GetBookingTickets(new BookingsInputModel(input.ToArray()), App.Current.SettingsService.AuthAccessToken);

                Tickets = new AvailablquameNo(IsReturn ? tickets.Inbound : tickets.Outbound);

                // Owned tickets are offered first by hiding the list of tickets to buy;
                // ShowMyTickets is left as it is.
                if (Tickets.MyTickets.Count() > 0)
                {
                    ShowTickets = false;
                }

                // Runs after the new view models are built, so tickets already in the current
                // leg's lists show as in cart.
                UpdateCounts();
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex, "", ErrorResources.Error);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Reads Tickets, so it depends on GetTicketsCommandAsync having set it; a null CurrentItem
        /// returns early.
        /// </summary>
        private void UpdateCounts()
        {
            var cur = CurrentItem;

            if (cur == null)
                return;

            // codes or tickets is null only when the matching list is null, and then that half of
            // the update is skipped. Both are deferred queries over the live lists.
            var codes = cur.MyTickets?.Select(t => t.UniqueCode);
            var tickets = cur.Tickets?.Select(t => t.Fare.Id);

            if (codes != null)
            {
                // Flags are set on the existing MyTicket objects. A new collection of the same
                // objects is then assigned so that MyTickets raises a change.
                var allMyTickets = Tickets.MyTickets.ToList();

                allMyTickets.ForEach(t =>
                {
                    t.IsInCart = codes.Contains(t.UniqueCode);
                });

                Tickets.MyTickets = allMyTickets.ToObservableCollection();
            }

            if (tickets != null)
            {
                var allTickets = Tickets.Tickets.ToList();

                allTickets.ForEach(t =>
                {
                    // Select is deferred, so CountInCart is written each time Fares is enumerated,
                    // using the cart at that moment. Cart fare ids [7, 7, 9] give fare 7 a count
                    // of 2, fare 9 a count of 1 and every other fare 0.
                    t.Fares = t.Fares.Select(f =>
                    {
                        f.CountInCart = tickets.Count(x => x == f.Id);
                        return f;
                    });
                });

                Tickets.Tickets = allTickets.ToObservableCollection();
            }

            CurrentItem.SetPassengerCounts();
        }
    }

    /// <summary>
    /// Wraps one direction's TicketsAvailableResponseModel. Each owned ticket becomes a MyTicket
    /// and each purchasable one a Ticket, held in observable collections that UpdateCounts replaces
    /// wholesale.
    /// </summary>
    public class AvailablquameNo : Dralenix.App.ViewModels.BaseViewModelExtendable
    {
        public AvailablquameNo(TicketsAvailableResponseModel x)
        {
            MyTickets = x.MyTickets.Select(t => new MyTicket(t)).ToObservableCollection();

            Tickets = x.Tickets.Select(t => new Ticket(t)).ToObservableCollection();
        }

        public System.Collections.ObjectModel.ObservableCollection<MyTicket> _MyTickets { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<MyTicket> MyTickets
        {
            get { return _MyTickets; }
            set { _MyTickets = value; RaisePropertyChanged(() => MyTickets); }
        }

        public System.Collections.ObjectModel.ObservableCollection<Ticket> _Tickets { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Ticket> Tickets
        {
            get { return _Tickets; }
            set { _Tickets = value; RaisePropertyChanged(() => Tickets); }
        }
    }

    public class MyTicket : Dralenix.App.ViewModels.BaseViewModelExtendable
    {
        /// <summary>
        /// Only Activations, Details and UniqueCode are copied from the TicketItem; the other
        /// properties keep their defaults here.
        /// </summary>
        public MyTicket(TicketItem x)
        {
            Activations = x.Activations;
            Details = x.Details;
            UniqueCode = x.UniqueCode;
        }

        public BarcodeModel Barcode { get; set; }

        public DateTime ActivatedDate { get; set; }

        public DateTime ExpiryDate { get; set; }

        public DateTime RefreshDate { get; set; }

        public DateTime? ActivationAfterDate { get; set; }

        public string UniqueCode { get; set; }

        public int UsedCount { get; set; }

        public bool? Paid { get; set; }
        public ActivationItem Activations { get; set; }

        public OrderDetailStatus Status { get; set; }
        public TicketInfoEntity Details { get; set; }
        public UserEntity User { get; set; }

        /// <summary>
        /// Set by UpdateCounts when this UniqueCode appears in the current leg's MyTickets.
        /// </summary>
        public bool _IsInCart { get; set; }

        public bool IsInCart
        {
            get { return _IsInCart; }
            set { _IsInCart = value; RaisePropertyChanged(() => IsInCart); }
        }
    }

    /// <summary>
    /// Has no change notification, so changes to Fares reach the view only when UpdateCounts
    /// assigns a new Tickets collection.
    /// </summary>
    public class Ticket
    {
        public Ticket(TicketItemModel x)
        {
            // Fares is a deferred Select, so each enumeration builds new FareViewModel objects
            // from the API fares. The other copied fields are Id, Name, Content, Terms and Image,
            // and the rest stay default.
            Fares = x.Fares.Select(f => new FareViewModel(f));
            Id = x.Id;

            Name = x.Name;

            Content = x.Content;
            Terms = x.Terms;
            Image = x.Image;
        }

        public string Url { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public string Terms { get; set; }

        public string Image { get; set; }

        public string MobileImage { get; set; }

        public string Category { get; set; }

        public string Colour { get; set; }

        public string ColourSecondary { get; set; }

        public IEnumerable<FareViewModel> Fares { get; set; }

        public string FaresList { get; set; }

        public bool? CanPurchase { get; set; }

        public int? MaximumAvailable { get; set; }

        public bool? Active { get; set; }

        public int? ValidMinutes { get; set; }

        public int? ValidLength { get; set; }

        public string ExternalTicketCode { get; set; }

        public int? Activations { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public List<TicketTagModel> Tags { get; set; }

        public List<TicketRegionModel> Regions { get; set; }

        public List<string> ValidRoutes { get; set; }
    }

    public class FareViewModel : Dralenix.App.ViewModels.BaseViewModelExtendable
    {
        /// <summary>
        /// Copies five fields from the API fare; Type and ValidScans stay unset.
        /// </summary>
        public FareViewModel(TicketFareItemModel x)
        {
            Id = x.Id;
            Name = x.Name;
            Price = x.Price;
            MaximumAvailable = x.MaximumAvailable;
            MaximumPassengers = x.MaximumPassengers;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public PriceModel Price { get; set; }

        public int? ValidScans { get; set; }

        public int? MaximumAvailable { get; set; }

        public int? MaximumPassengers { get; set; }

        /// <summary>
        /// The number of entries in the current leg's Tickets whose Fare.Id equals this Id, as
        /// counted by UpdateCounts.
        /// </summary>
        public int _CountInCart { get; set; }

        public int CountInCart
        {
            get { return _CountInCart; }
            set { _CountInCart = value; RaisePropertyChanged(() => CountInCart); }
        }
    }

    /// <summary>
    /// One entry per ticket chosen for a leg: the ticket together with the fare picked from it.
    /// RemoveTicketCommand and UpdateCounts match on Fare.Id, and the summary's free check reads
    /// Fare.Price.Total.
    /// </summary>
    public class TicketFareGroup
    {
        public TicketFareGroup(Ticket ticket, FareViewModel fare)
        {
            Ticket = ticket;

            Fare = fare;
        }

        public Ticket Ticket { get; set; }

        public FareViewModel Fare { get; set; }
    }
}
