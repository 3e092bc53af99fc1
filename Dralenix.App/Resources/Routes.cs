namespace Dralenix.App.Resources
{
    /// <summary>
    /// Navigation route names; the app aliases the class and uses none of them yet.
    /// </summary>
    public static class Routes
    {
    }
}
