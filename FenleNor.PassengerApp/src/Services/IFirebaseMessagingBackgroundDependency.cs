/*
 * Dependency contract that asynchronously returns a token string for Firebase messaging.
 */
namespace FenleNor.PassengerApp.Services
{
    using System.Threading.Tasks;

    public interface IFirebaseMessagingBackgroundDependency
    {
        Task<string> GetTokenCommand();
    }
}
