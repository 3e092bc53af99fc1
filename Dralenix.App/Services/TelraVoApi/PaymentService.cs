using System.Threading.Tasks;
using Dralenix.App.Services.Models.Api.Response;
using Flurl.Http;

namespace Dralenix.App.Services.TelraVoApi
{
    /// <summary>
    /// Paying for the basket on the billing service's hosted page.
    /// </summary>
    public class PaymentService : TelraVoApiClient
    {
        public PaymentService(string baseUrl, string identifier, Analytics analytics)
            : base(baseUrl, identifier, analytics)
        {
        }

        /// <summary>
        /// Starts paying for the basket; PaymentOptions.PaymentUrl is the page to open.
        /// </summary>
        public Task<PaymentApiModel> InitiatePayment(string token)
        {
            return Send(() => Request("payments/initiate", token)
                .PostJsonAsync(new { })
                .ReceiveJson<PaymentApiModel>());
        }
    }
}
