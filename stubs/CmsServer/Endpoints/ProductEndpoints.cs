// Stand-in for the CMS server, which is not in the tree: /api/Product (prices and stock for the
// shop pages). /api/Product/TrackEntry and /TrackEntryInsurance belong to the TrackEntry area.
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Product;

namespace CmsServer.Endpoints;

public static class ProductEndpoints
{
    public static void Map(WebApplication app)
    {
        // The same prices the basket charges; a promo code naming an item reduces its price.
        app.MapPost("/api/Product/GetProductDataV1", (List<Guid> itemIds, string promoCode, Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(itemIds.Select(store.FindProduct).Where(p => p != null).Select(p =>
                {
                    var (price, orig, desc, _) = store.Price(p, promoCode);
                    return new ProductDataRequestDTO
                    {
                        ItemId = p.ItemId, UnitPriceIncVAT = price, OrigPriceIncVAT = orig, PriceReductionDesc = desc,
                        StockRemaining = store.Remaining(p), GatePriceIncVat = p.GatePrice, SkuName = p.SkuName,
                        Skus = p.Skus, SkuShowBreakpoint = p.SkuShowBreakpoint, MaxReservations = p.MaxReservations
                    };
                }).ToList());
            }
        });

        app.MapGet("/api/Product/IsEventOnSale/{eventId:guid}", (Guid eventId, Store store) =>
        {
            lock (store.Sync) return Results.Json(store.FindEvent(eventId)?.OnSale == true);
        });
    }
}
