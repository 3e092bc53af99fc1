using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AppNotificationActionEnum
    {
        All_Notifications,
        Region,
        Service,
        ServiceLiveMap,
        Plan,
        Scheduled,
        Disruption,
        ROI
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationType
    {
        Booking,
        BusScan,
        Ticket,
        ServiceUpdate,
        ServiceUpdates
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationEvent
    {
        Created,
        Cancelled,
        Updated,
        JourneyStarted,
        BusScanOn,
        BusScanOff,
        ServiceUpdate,
        RegionUpdate
    }

    /// <summary>
    /// Something that happened to the rider (or to someone they follow).
    /// </summary>
    public class NotificationItem
    {
        public DateTime Date { get; set; }
        public NotificationEvent Event { get; set; }
        public NotificationType Type { get; set; }
        public NotificationItemMetaData Details { get; set; }
        public NotificationMessage Content { get; set; }
    }

    public class NotificationMessage
    {
        public string Subject { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// What a notification is about; only the parts that apply are set.
    /// </summary>
    public class NotificationItemMetaData
    {
        public NotificationBooking Booking { get; set; }
        public ServiceUpdateItemModel ServiceUpdate { get; set; }
        public NotificationTicket Ticket { get; set; }
        public NotificationService Service { get; set; }
        public NotificationUser User { get; set; }
        public NotificationStop Stop { get; set; }
    }

    public class NotificationBooking
    {
        public int Id { get; set; }
    }

    public class NotificationTicket
    {
        /// <summary>
        /// The fare (or product) to buy again.
        /// </summary>
        public int TicketId { get; set; }
    }

    public class NotificationService
    {
        public string LineName { get; set; }
    }

    public class NotificationUser
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class NotificationStop
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A service update: a disruption or change to some services.
    /// </summary>
    public class ServiceUpdateItemModel
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        /// <summary>
        /// HTML.
        /// </summary>
        public string Description { get; set; }
        public List<string> AffectedServices { get; set; } = new List<string>();
    }

    /// <summary>
    /// A followed rider and their latest notification.
    /// </summary>
    public class NotificationListItem
    {
        public NotificationUser User { get; set; }
        public NotificationItem LatestUpdate { get; set; }
    }

    /// <summary>
    /// A notification group the device is subscribed to.
    /// </summary>
    public class NotificationSubscriptionItem
    {
        public string EndpointToken { get; set; }
        public string GroupName { get; set; }
        public AppNotificationActionEnum Action { get; set; }
    }
}
