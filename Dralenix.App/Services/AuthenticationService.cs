using System;
using Dralenix.App.Services.Models.Api.Response;
using Flurl.Http;

namespace Dralenix.App.Services
{
    /// <summary>
    /// Account calls that go through the v1 API client.
    /// </summary>
    public class AuthenticationService
    {
        readonly ApiService apiService;

        public AuthenticationService(ApiService apiService)
        {
            this.apiService = apiService;
        }

        /// <summary>
        /// Changes the rider's password; blocks until the server answers.
        /// </summary>
        public SuccessResponseModel ChangePassword(string userId, string newPassword, string oldPassword)
        {
            try
            {
                return apiService.Request("account/change-password")
                    .PostJsonAsync(new { userId, newPassword, oldPassword })
                    .ReceiveJson<SuccessResponseModel>()
                    .GetAwaiter().GetResult();
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(fex.GetResponseStringAsync().GetAwaiter().GetResult());
            }
        }
    }
}
