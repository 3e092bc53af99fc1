namespace Dralenix.App.Services.Models.Api.Response.Account
{
    // Marks the namespace, which the app's settings service imports; the UserTokenModel it uses is the app's own.
    internal static class NamespaceMarker
    {
    }
}
