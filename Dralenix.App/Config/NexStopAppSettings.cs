using Dralenix.Companies;
using Dralenix.Companies.Models;

namespace Dralenix.Config
{
    /// <summary>
    /// The passenger app's own settings for the chosen company: profile photos, wallet payments and
    /// the first login screen (Phone/PhoneOrEmail opens the phone login, Email/EmailOrPhone the
    /// e-mail login, Office365 the Microsoft sign-in).
    /// </summary>
    public class NexStopAppSettings
    {
        public bool AppHasProfileImage { get; set; }
        public bool HasWalletIntegration { get; set; }
        public LoginConfiguration Login { get; set; } = new LoginConfiguration { Type = LoginType.Phone };
    }
}
