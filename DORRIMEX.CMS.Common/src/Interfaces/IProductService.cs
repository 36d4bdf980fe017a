/*
 * Declares product lookups: an on-sale check for an event, product data and optional extras for a
 * list of item ids, and track entry data and insurance products by group or event ids.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IProductService
    {
        Task<bool> IsEventOnSale(Guid eventId);
        Task<List<ProductDataRequestDTO>> GetProductData(List<Guid> itemIds, string promoCode = "");
        Task<List<ProductVariantDTO>> GetOptionalExtras(List<Guid> itemIds, string isoLangauge);

        Task<TrackEntryEventDataDTO> GetTrackEntryProductData(List<Guid> groupIds);

        Task<List<ProductVariantDTO>> GetTrackEntryInsuranceProducts(List<Guid> eventIds);
    }
}
