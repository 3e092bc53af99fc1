namespace FenleNor.PassengerApp.Services
{
    /// <summary>
    /// The device's push token as last handed to the app.
    /// </summary>
    public class UserTokenModel
    {
        public string Token { get; set; }
    }
}
