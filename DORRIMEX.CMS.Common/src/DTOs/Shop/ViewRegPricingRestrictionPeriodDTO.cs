/*
 * Carries one pricing restriction period: a date range, optional start and finish times, and a
 * weekday. The weekday's type is System.DayOfWeek through the eDayOfWeek alias.
 */
using DORRIMEX.CMS.Common.Enumerations;
using eDayOfWeek = System.DayOfWeek;

namespace DORRIMEX.CMS.Common.DTOs.Shop;

public class ViewRegPricingRestrictionPeriodDTO
{
    public Guid PublicId { get; set; }

    public DateTime DateFrom { get; set; }

    public DateTime DateTo { get; set; }

    public DateTime? TimeStart { get; set; }

    public DateTime? TimeFinish { get; set; }

    public eDayOfWeek DayOfWeek { get; set; }
}
