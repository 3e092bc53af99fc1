namespace FenleNor.PassengerApp.Resources
{
    /// <summary>
    /// The company's own wording for the region, access code, welcome and activation screens.
    /// An empty welcome text means no welcome message is shown.
    /// </summary>
    public static class CompanyResourceVars
    {
        public static string WelcomeTitle => "Welcome";
        public static string WelcomeMessage => "Find your bus, see when it leaves and buy your tickets, all in one place.";
        public static string WelcomeButton => "Get started";
        public static string RegionTitle => "Choose your ride";
        public static string RegionParagraph => "Transport options and departure times are based on your area.";
        public static string RegionAccessCodeTitle => "Access code";
        public static string RegionAccessCodeParagraph => "Please enter your access code below.";
        public static string RegionAccessCodePlaceholder => "Access code";
        public static string HowDoYouUsuallyGetToWork => "How do you usually get to work?";
        public static string ActivateTicketHaveYouBookedTitle => "Have you booked?";
        public static string ActivateTicketHaveYouBooked => "If your service needs a booking, book your seat before you activate this ticket.";
    }
}
