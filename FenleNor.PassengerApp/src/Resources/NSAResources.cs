namespace FenleNor.PassengerApp.Resources
{
    /// <summary>
    /// Wording of the phone sign-in screen.
    /// </summary>
    public static class NSAResources
    {
        public static string LoginTitle => "Sign in";
        public static string LoginSubTitle => "Enter your mobile number and we will text you a code.";
    }
}
