namespace FenleNor.PassengerApp.Resources.Languages
{
    /// <summary>
    /// Holder of the per-language strings the tickets page imports; the app ships English only.
    /// </summary>
    public static class LanguageResources
    {
    }
}
