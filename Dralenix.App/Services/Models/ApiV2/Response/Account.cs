using System;
using System.Collections.Generic;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    /// <summary>
    /// The company's documents, in groups.
    /// </summary>
    public class DocumentsResponseModel : ListResponse<DocumentGroupItem>
    {
    }

    public class DocumentGroupItem
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<DocumentItem> Documents { get; set; } = new List<DocumentItem>();
    }

    public class DocumentItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// The rider's orders, newest first.
    /// </summary>
    public class OrdersResponseModel : ListResponse<OrderModel>
    {
    }

    public class OrderModel
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public bool Complete { get; set; }
        public PriceModel Amount { get; set; }
        public List<OrderTicketModel> Tickets { get; set; } = new List<OrderTicketModel>();
        /// <summary>
        /// The bus pass the order bought, if any.
        /// </summary>
        public string BusPass { get; set; }
    }

    public class OrderTicketModel
    {
        public OrderTicketProductModel Ticket { get; set; }
        public string UniqueCode { get; set; }
        public UserEntity Traveller { get; set; }
    }

    public class OrderTicketProductModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public OrderFareModel Fare { get; set; }
    }

    public class OrderFareModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The rider's basket.
    /// </summary>
    public class CartModel
    {
        public List<CartDetail> Details { get; set; } = new List<CartDetail>();
        public CartOrderTotal OrderTotal { get; set; }
        public string WarningMessage { get; set; }
        public CartPromoCode PromoCode { get; set; }
    }

    /// <summary>
    /// One line of the basket. Id is the fare id (or the product id of a product with no fares).
    /// </summary>
    public class CartDetail
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
    }

    public class CartOrderTotal
    {
        public decimal Total { get; set; }
    }

    public class CartPromoCode
    {
        public bool Applied { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// A friend of the rider; Id is the friendship, Friend the other rider.
    /// </summary>
    public class FriendItemModel
    {
        public int Id { get; set; }
        public FriendModel Friend { get; set; }
    }

    public class FriendModel
    {
        public string Id { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// A health report (e.g. Reason "covid19") for contact tracing.
    /// </summary>
    public class HealthObject
    {
        public string Reason { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A post from the region's social feed.
    /// </summary>
    public class Tweet
    {
        public string Name { get; set; }
        public string Username { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
        public string SubSubTitle { get; set; }
        public string Url { get; set; }
    }
}
