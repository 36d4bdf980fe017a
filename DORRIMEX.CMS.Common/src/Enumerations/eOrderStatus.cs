namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Status of an order, passed around as an int.
    /// </summary>
    public enum eOrderStatus
    {
        Complete = 1
    }
}
