/*
 * Wraps an API notification item for display by copying its date, event, type, details and content
 * in the converting constructor, while the parameterless constructor leaves them at their
 * defaults. NotificationTemplateSelector reads Type, Event and Details to pick a layout.
 */
using System;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace FenleNor.PassengerApp.ViewModels
{
    public class NotificationItemViewModelV2
    {
        public NotificationItemViewModelV2()
        {

        }

        public NotificationItemViewModelV2(NotificationItem x)
        {
            Date = x.Date;
            Event = x.Event;
            Type = x.Type;
            Details = x.Details;
            Content = x.Content;
        }

        public DateTime Date { get; set; }
        public NotificationEvent Event { get; set; }
        public NotificationType Type { get; set; }
        public NotificationItemMetaData Details { get; set; }
        public NotificationMessage Content { get; set; }
    }
}
