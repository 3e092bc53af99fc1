/*
 * Contract for reporting the app version as a string and the build as an integer.
 */
namespace FenleNor.PassengerApp
{
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
