/*
 * Product listing widget for one event. It adds banners, a split name, date, venue, layout, logo,
 * display text and image, links, an admission discount percent, a promo code and price tables.
 * Each PriceTable groups EventProductDTO items under a title with an int Order.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Widgets.Shop;

namespace DORRIMEX.CMS.Common.Widgets.DisplayCar;

public class EventInfo : ProductListing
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
    public string? DisplayInfoText { get; set; }
    public string? DisplayInfoImageUrl { get; set; }
    public string? NextStepUrl { get; set; }
    public string? OfficalWebsiteUrl { get; set; }
    public decimal AdmissionDiscountPercent { get; set; }
    public List<PriceTable>? PriceTables { get; set; }
    public bool ShowOnlyIndividuals { get; set; }
    public string? SeasonPassHolderPromoCode { get; set; }

    public class PriceTable
    {
        public string? Title { get; set; }
        public List<EventProductDTO>? Products { get; set; }
        public int Order { get; set; }
    }
}
