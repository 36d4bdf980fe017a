namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Stages an entry moves through.
    /// </summary>
    public enum eEntryStatus
    {
        InProgress,
        AwaitingApproval,
        Approved,
        Rejected,
        InBasket,
        Completed,
        Cancelled
    }
}
