/*
 * Checks the entry-status helper's order of precedence on fixed inputs. A complete order wins,
 * then a rejection reason, then an approval date. An entry with none of these is awaiting
 * approval.
 */
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>The rule the display-vehicle jobs rest on: an entry's status.</summary>
public class DisplayVehicleRulesTests
{
    [Fact]
    public void Entry_status_comes_from_order_then_rejection_then_approval()
    {
        var approved = new DateTime(2026, 5, 1);
        Assert.Equal(eEntryStatus.Completed, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, (int)eOrderStatus.Complete));
        Assert.Equal(eEntryStatus.Rejected, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, null));
        // An empty second argument counts as no rejection, so the approval date decides.
        Assert.Equal(eEntryStatus.Approved, DisplayCarHelpers.GetEntryStatus(approved, "", null, null));
        Assert.Equal(eEntryStatus.AwaitingApproval, DisplayCarHelpers.GetEntryStatus(null, null, DateTime.UtcNow, 0));
    }
}
