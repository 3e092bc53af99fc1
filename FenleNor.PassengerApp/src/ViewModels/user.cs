/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace FenleNor.PassengerApp.ViewModels
{
    class user
    {
    }
}
