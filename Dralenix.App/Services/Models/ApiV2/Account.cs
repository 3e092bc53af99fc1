using System;
using Dralenix.TelraVo.Models.TransactionDetails;

namespace Dralenix.App.Services.Models.ApiV2
{
    public class UsernameModel
    {
        public string Username { get; set; }
    }

    /// <summary>
    /// The signed-in rider, as the account API returns it.
    /// </summary>
    public class UserModel : UsernameModel
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// The photo's address (or data URI).
        /// </summary>
        public string Image { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public PhoneNumberModel PhoneNumber { get; set; }
        public DefaultPaymentType DefaultPaymentType { get; set; }
    }

    public class PhoneNumberModel
    {
        public string Number { get; set; }
    }

    /// <summary>
    /// Tokens from a sign-in or a refresh. Expires is UTC.
    /// </summary>
    public class LoginModel
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public DateTime expires { get; set; }
    }

    public class TermsStatusResponse
    {
        public bool Agreed { get; set; }
        public DateTime Date { get; set; }
    }
}
