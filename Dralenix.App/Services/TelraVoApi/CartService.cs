/*
 * Wraps the basket endpoints under api/v2/cart. Each call builds its request through the base
 * Request, which adds the Bearer token only when it is non-empty. Each call is passed through
 * Send, so an HTTP failure surfaces as a plain Exception carrying the server's response text.
 * Every method returns the basket as parsed from the response.
 */
using System.Threading.Tasks;
using Dralenix.App.Services.Models.ApiV2.Response;
using Flurl.Http;

namespace Dralenix.App.Services.TelraVoApi
{
    /// <summary>
    /// The rider's basket. Every call answers with the basket as it now is. Line ids are fare ids
    /// (or product ids for products with no fares).
    /// </summary>
    public class CartService : TelraVoApiClient
    {
        public CartService(string baseUrl, string identifier, Analytics analytics)
            : base(baseUrl, identifier, analytics)
        {
        }

        public Task<CartModel> Get(string token)
        {
            return Send(() => Request("cart", token).GetJsonAsync<CartModel>());
        }

        /// <summary>
        /// Posts {id, quantity} to the items path; leaving quantity out sends 1.
        /// </summary>
        public Task<CartModel> Add(string token, int id, int quantity = 1)
        {
            return Send(() => Request("cart/items", token)
                .PostJsonAsync(new { id, quantity })
                .ReceiveJson<CartModel>());
        }

        /// <summary>
        /// The line id goes in the path and only the new quantity goes in the body.
        /// </summary>
        public Task<CartModel> Update(string token, int id, int quantity)
        {
            return Send(() => Request($"cart/items/{id}", token)
                .PutJsonAsync(new { quantity })
                .ReceiveJson<CartModel>());
        }

        /// <summary>
        /// Deletes one line by id, while Empty sends DELETE to the whole basket path.
        /// </summary>
        public Task<CartModel> Remove(string token, int id)
        {
            return Send(() => Request($"cart/items/{id}", token)
                .DeleteAsync()
                .ReceiveJson<CartModel>());
        }

        public Task<CartModel> Empty(string token)
        {
            return Send(() => Request("cart", token)
                .DeleteAsync()
                .ReceiveJson<CartModel>());
        }

        /// <summary>
        /// Posts the code as {code}; a code the server rejects arrives as an Exception from Send.
        /// </summary>
        public Task<CartModel> ApplyPromoCode(string token, string code)
        {
            return Send(() => Request("cart/promo", token)
                .PostJsonAsync(new { code })
                .ReceiveJson<CartModel>());
        }

        public Task<CartModel> RemovePromoCode(string token)
        {
            return Send(() => Request("cart/promo", token)
                .DeleteAsync()
                .ReceiveJson<CartModel>());
        }
    }
}
