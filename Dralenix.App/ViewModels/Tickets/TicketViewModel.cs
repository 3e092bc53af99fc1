using System;
using System.Collections.Generic;
using System.Linq;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Tickets
{
    /// <summary>
    /// A ticket on sale, or one of its fares. Id is what goes into the basket: the fare's id for a
    /// fare or a ticket with a single fare.
    /// </summary>
    public class TicketViewModel : ExtendedBindableObject
    {
        public TicketViewModel()
        {
        }

        /// <summary>
        /// A ticket with one fare becomes that fare; a ticket with several keeps them in Fares.
        /// </summary>
        public TicketViewModel(TicketItemModel item)
        {
            Id = item.Id;
            Name = item.Name;
            Content = item.Content;
            Terms = item.Terms;
            Image = item.Image;
            Price = item.Price;
            SoldOut = item.SoldOut;
            StartDate = item.StartDate;
            EndDate = item.EndDate;

            var fares = item.Fares ?? new List<TicketFareItemModel>();
            if (fares.Count == 1)
            {
                Id = fares[0].Id;
                Price = fares[0].Price?.Total ?? item.Price;
                SoldOut = item.SoldOut || fares[0].MaximumAvailable == 0;
            }
            else if (fares.Count > 1)
            {
                Fares = fares.Select(f => Fare(item, f)).ToList();
                Price = Fares.Min(f => f.Price);
            }
        }

        #region Data Context

        public int Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Terms { get; set; }
        public string Image { get; set; }
        public decimal Price { get; set; }
        public bool SoldOut { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The fares to choose between; null when the ticket has one fare.
        /// </summary>
        public List<TicketViewModel> Fares { get; set; }

        #endregion Data Context

        /// <summary>
        /// One fare of a ticket, named after the fare, with the ticket's image and terms.
        /// </summary>
        static TicketViewModel Fare(TicketItemModel ticket, TicketFareItemModel fare)
        {
            return new TicketViewModel
            {
                Id = fare.Id,
                Name = fare.Name,
                Content = ticket.Content,
                Terms = ticket.Terms,
                Image = ticket.Image,
                Price = fare.Price?.Total ?? 0,
                SoldOut = ticket.SoldOut || fare.MaximumAvailable == 0,
                StartDate = ticket.StartDate,
                EndDate = ticket.EndDate
            };
        }

        /// <summary>
        /// Each fare as its own item, named "ticket - fare", for the split-fares list.
        /// </summary>
        public IEnumerable<TicketViewModel> SplitFares()
        {
            if (Fares == null || Fares.Count == 0)
            {
                yield return this;
                yield break;
            }

            foreach (var fare in Fares)
            {
                yield return new TicketViewModel
                {
                    Id = fare.Id,
                    Name = $"{Name} - {fare.Name}",
                    Content = fare.Content,
                    Terms = fare.Terms,
                    Image = fare.Image,
                    Price = fare.Price,
                    SoldOut = fare.SoldOut,
                    StartDate = fare.StartDate,
                    EndDate = fare.EndDate
                };
            }
        }
    }
}
