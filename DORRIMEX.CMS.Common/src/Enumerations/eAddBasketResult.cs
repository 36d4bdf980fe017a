/*
 * Lists add-to-basket outcomes: OK is the only positive value, and failures are negative codes
 * grouped as -1 to -6, the -10s, -20 and the -100s. Zero has no name.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eAddBasketResult
    {
        OK = 1,
        NoGroupFound = -1,
        NoSlotFoundForProduct = -2,
        NoSlotFoundThatsFree = -3,
        NoPriceFound = -4,
        NoItemFound = -5,
        NoStock = -6,
        DifferenceCurrencyInBasket = -10,
        MultipleCurrenciesFound = -11,
        FailedToReserve = -20,
        NetworkError = -100,
        SessionError = -101,
        // The names the callers use for the same results.
        Ok = OK,
        Success = OK,
        Error = NetworkError
    }
}
