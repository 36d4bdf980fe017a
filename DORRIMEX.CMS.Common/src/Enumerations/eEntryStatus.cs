/*
 * Tracks an entry through stages 0 to 6 in declared order, from InProgress to Cancelled; UNKNOWN
 * sits outside them at -1.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eEntryStatus
    {
        InProgress,
        AwaitingApproval,
        Approved,
        Rejected,
        InBasket,
        Completed,
        Cancelled,
        // The names the callers use for the same stages.
        Saved = InProgress,
        Pending = InProgress,
        NotApplied = InProgress,
        Applied = AwaitingApproval,
        SUBMITTED = AwaitingApproval,
        Unsuccessful = Rejected,
        Complete = Completed,
        UNKNOWN = -1
    }
}
