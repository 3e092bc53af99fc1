namespace GalroZo.Connectivity
{
    /// <summary>
    /// The device's NFC radio. While payment is blocked the phone does not act as a contactless
    /// card, so showing a ticket cannot trigger a payment.
    /// </summary>
    public interface INfc : ISettings
    {
        void BlockPayment();

        void UnblockPayment();
    }
}
