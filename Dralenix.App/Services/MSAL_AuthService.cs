using System;
using System.Threading.Tasks;

namespace Dralenix.App.Services
{
    /// <summary>
    /// A plain stand-in for the Microsoft (MSAL, Office 365) sign-in service, which cannot run
    /// here: signing in gives a token "msal:&lt;guid&gt;" for the account API's loginMSAL, and
    /// signing out does nothing.
    /// </summary>
    public class MSAL_AuthService
    {
        public Task<string> SignInAsync()
        {
            return Task.FromResult("msal:" + Guid.NewGuid());
        }

        public Task SignOutAsync()
        {
            return Task.CompletedTask;
        }
    }
}
