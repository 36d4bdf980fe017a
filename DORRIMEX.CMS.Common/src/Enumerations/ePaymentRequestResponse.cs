namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Outcome of a payment request, such as redeeming a voucher; any other value is a failure.
    /// </summary>
    public enum ePaymentRequestResponse
    {
        Success = 1
    }
}
