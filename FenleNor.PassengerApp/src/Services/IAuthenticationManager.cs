/*
 * Contract exposing read-only authentication flags and an async check whose required argument
 * defaults to true.
 */
namespace FenleNor.PassengerApp.Services
{
    using System.Threading.Tasks;

    public interface IAuthenticationManager
    {
        bool DirectToLogin { get; }
        bool IsAuthenticated { get; }
        bool IsRefreshNeeded { get; }

        Task<bool> EnsureAuthenticated(bool required = true);
    }
}
