namespace Dralenix.App.ViewModels.Fares
{
    /// <summary>
    /// Whether a purchased ticket can be activated now, and if not, why. The ticket templates
    /// compare it with the names OK, PaymentError, NotPaidNotInDate and PaidNotInDate.
    /// </summary>
    public enum DateCanActivateState
    {
        /// <summary>
        /// Paid and within its dates: it can be activated.
        /// </summary>
        OK,

        /// <summary>
        /// The pages' name for OK.
        /// </summary>
        ActivateNow = OK,

        /// <summary>
        /// The payment has not gone through.
        /// </summary>
        PaymentError,

        /// <summary>
        /// Not paid yet and not yet activatable.
        /// </summary>
        NotPaidNotInDate,

        /// <summary>
        /// Paid, but it cannot be activated before ActivationAfterDate.
        /// </summary>
        PaidNotInDate
    }
}
