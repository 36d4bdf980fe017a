/*
 * Maps each of six entry statuses to display text; any other value, including an undefined cast,
 * gives an empty string.
 */
namespace DORRIMEX.CMS.Common.Enumerations;

public static class eEntryStatusDescriptions
{
    public static string Description(this eEntryStatus eEntryStatus)
    {
        return eEntryStatus switch
        {
            eEntryStatus.AwaitingApproval => "Awaiting Approval",
            eEntryStatus.Approved => "Approved",
            eEntryStatus.Rejected => "Rejected",
            eEntryStatus.InBasket => "In Basket",
            eEntryStatus.Completed => "Completed",
            eEntryStatus.Cancelled => "Cancelled",
            _ => ""
        };
    }
}
