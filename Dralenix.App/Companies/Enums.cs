using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dralenix.Companies
{
    /// <summary>
    /// The companies the configuration knows. Stored and serialised by name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CompanyEnum
    {
        WinchesterSoAShuttleBus,
        NewForestNMTEnum
    }

    /// <summary>
    /// The pages and features a company can switch on in the menu or in its pages.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AppPage
    {
        PageSurvey,
        PageMyTickets,
        PagquameNo,
        PageBuyBusPass,
        PageGroupTickets,
        PageMyBasket,
        PageVehicles,
        PageBookACoach,
        PageHelp,
        PageJourneys,
        PageServices,
        ManagePaymentMethods,
        ContactTracing,
        Friends,
        BusPass,
        IManageFavouriteFriends
    }

    /// <summary>
    /// How riders sign in. The company configuration uses None, UserPassword and PhoneUserPassword
    /// (accounts or not, and whether the e-mail login is offered next to the phone login); the
    /// app's own settings use the rest to pick the first login screen.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LoginType
    {
        None,
        UserPassword,
        PhoneUserPassword,
        Cognito,
        Office365,
        Phone,
        PhoneOrEmail,
        Email,
        EmailOrPhone
    }

    /// <summary>
    /// The extra details pages shown after registration, in this order.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RegistrationPage
    {
        Terms,
        Student,
        Accommodation,
        Accessibility,
        Flight
    }
}
