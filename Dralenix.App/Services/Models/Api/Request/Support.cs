/*
 * Request types for the support form: SupportInputModel carries the rider's message, contact
 * details and the kind of enquiry. Both enums are written to JSON by member name rather than
 * number through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.App.Services.Models.Api.Request
{
    /// <summary>
    /// Serialized by name, so renaming a member changes the text the server receives, while
    /// reordering members does not.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum HelpIssue
    {
        RequestTicket,
        BookingRequest,
        BookACoach,
        BusFeedback,
        AdditionalCapacityRequired,
        DeleteAccount
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketFareType
    {
        All,
        Single,
        Return,
        Period
    }

    /// <summary>
    /// A message to the company's support team.
    /// </summary>
    public class SupportInputModel
    {
        public string Message { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// Goes out as the HelpIssue name, such as "BookACoach", alongside the free-text
        /// EnquiryType.
        /// </summary>
        public HelpIssue EnquiryTypeCode { get; set; }
        public string EnquiryType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string UserId { get; set; }
    }
}
