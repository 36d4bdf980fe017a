namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Outcome of applying a discount code; the member name is the localization key of its message.
    /// </summary>
    public enum ePromoCodeResult
    {
        Success = 1,
        ErrorUNKNOWN = -1
    }
}
