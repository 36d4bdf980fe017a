/*
 * Byte-backed reasons a transaction disagrees with its order, numbered 1 to 4.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eTransactionDiscrepancyReason : byte
    {
        DuplicateConfirm = 1,
        TooManyCancels = 2,
        PriceDoesNotMatchOrderLine = 3,
        OrderLinePriceIsNull = 4,
    }
}
