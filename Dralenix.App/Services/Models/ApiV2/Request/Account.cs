using System;

namespace Dralenix.App.Services.Models.ApiV2.Request
{
    /// <summary>
    /// Step one of the phone login: sends the SMS code. Terms is left out on a resend.
    /// </summary>
    public class LoginPhoneInputModel
    {
        public string Number { get; set; }
        public string ISOAlpha2 { get; set; }
        public bool Terms { get; set; }
    }

    /// <summary>
    /// Step two of the phone login: the code from the SMS.
    /// </summary>
    public class LoginPhoneAndCodeInputModel
    {
        public string Username { get; set; }
        public string VerificationCode { get; set; }
        public string ClientId { get; set; }
    }

    public class RefreshInputModel
    {
        public string RefreshToken { get; set; }
        public string ClientId { get; set; }
    }

    public class LoginMSALInputModel
    {
        public string ClientId { get; set; }
        public string Token { get; set; }
    }

    public class LoginUserPassInputModel
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class RegisterUserPassInputModel
    {
        public string ClientId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Terms { get; set; }
    }

    /// <summary>
    /// The account fields a rider can change. Image is a base64 JPEG.
    /// </summary>
    public class UpdateUserModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string Image { get; set; }
    }
}
