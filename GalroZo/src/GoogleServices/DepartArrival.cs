namespace GalroZo.GoogleServices
{
    /// <summary>
    /// Whether a journey's time is when it leaves or when it arrives.
    /// </summary>
    public enum DepartArrival
    {
        Depart = 0,
        Arrive = 1,
    }

    /// <summary>
    /// What the Directions service prefers when it plans transit routes.
    /// </summary>
    public enum TransitRoutingPreference
    {
        LessWalking = 0,
        FewerTransfers = 1,
    }
}
