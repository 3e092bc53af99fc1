namespace Dralenix.App.Services.Models.Api.Response.Account
{
    /// <summary>
    /// The push token registered for a rider on this device.
    /// </summary>
    public class UserTokenModel
    {
        public string UserId { get; set; }
        public string Token { get; set; }
    }
}
