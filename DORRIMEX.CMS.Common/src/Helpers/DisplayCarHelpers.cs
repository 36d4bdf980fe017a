/*
 * Derives an entry status with fixed precedence: a complete order wins, then a non-empty rejection
 * reason, then a missing approval date, and otherwise Approved. A complete order that also has a
 * rejection reason gives Completed.
 */
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.Helpers;

public static class DisplayCarHelpers
{
    public static eEntryStatus GetEntryStatus(DateTime? approvedDate, string? rejectedReason, DateTime? basketExpiry, int? orderStatus)
    {
        if (orderStatus == (int)eOrderStatus.Complete)
            return eEntryStatus.Completed;

        if (!string.IsNullOrEmpty(rejectedReason))
            return eEntryStatus.Rejected;

        if (approvedDate == null)
            return eEntryStatus.AwaitingApproval;

        return eEntryStatus.Approved;
    }
}
