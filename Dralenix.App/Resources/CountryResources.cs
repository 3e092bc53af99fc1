namespace Dralenix.App.Resources
{
    /// <summary>
    /// Country names shown in the phone sign-in country list.
    /// </summary>
    public static class CountryResources
    {
        public static string UnitedKingdom => "United Kingdom";
    }
}
