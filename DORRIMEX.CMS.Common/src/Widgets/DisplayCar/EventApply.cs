/*
 * Product listing widget extended with one event's details: banners, split name, date, venue,
 * layout and logo. It also says whether an image is required and holds the next-step URL with its
 * IsUsingNextStepOldSite flag.
 */
using DORRIMEX.CMS.Common.Widgets.Shop;

namespace DORRIMEX.CMS.Common.Widgets.DisplayCar;

public class EventApply : ProductListing
{
    public Guid EventId { get; set; }
    public string? MainImageBanner_Desktop { get; set; }
    public string? MainImageBanner_Mobile { get; set; }
    public string? EventNamePart1 { get; set; }
    public string? EventNamePart2 { get; set; }
    public string? EventDate { get; set; }
    public string? VenueFullName { get; set; }
    public string? CircuitLayout { get; set; }
    public string? LogoImageUrl { get; set; }
    public bool RequiresImage { get; set; }
    public string? NextStepUrl { get; set; }
    public bool IsUsingNextStepOldSite { get; set; }
}
