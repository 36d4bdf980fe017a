// Stand-in for the CMS server, which is not in the tree: /api/Basket (the session's live basket).
// AddTrackEntry and AddPackage belong to the TrackEntry and DisplayCar areas.
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;

namespace CmsServer.Endpoints;

public static class BasketEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/Basket/Get", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync) return Results.Json(store.BasketDto(store.Session(ctx)));
        });

        app.MapPost("/api/Basket/AddProductVariant", (ProductVariantDTO variant, string promoCode, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                var result = store.AddToBasket(s, new[] { variant }, promoCode, out var line);
                return Results.Json(store.AddResponse(s, result, line));
            }
        });

        app.MapPost("/api/Basket/ProductVariants", (List<ProductVariantDTO> variants, string promoCode, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                Line line = null;
                var result = variants.Count == 0 ? eAddBasketResult.NoItemFound : store.AddToBasket(s, variants, promoCode, out line);
                return Results.Json(store.AddResponse(s, result, line));
            }
        });

        app.MapDelete("/api/Basket/{basketItemId:guid}", (Guid basketItemId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                var line = s.Basket.Lines.FirstOrDefault(l => l.Id == basketItemId);
                if (line == null) return Results.NotFound();
                store.RemoveLine(s.Basket, line);
                return Results.Ok();
            }
        });

        app.MapDelete("/api/Basket", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                store.ClearBasket(store.Session(ctx).Basket);
                return Results.Ok();
            }
        });

        // A refused change (stock, maximum) answers 400 with the unchanged basket and the result code.
        app.MapPut("/api/Basket/Change/{basketItemId:guid}/{qty:int}", (Guid basketItemId, int qty, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                var line = s.Basket.Lines.FirstOrDefault(l => l.Id == basketItemId);
                if (line == null) return Results.NotFound();
                var result = store.ChangeQuantity(s, line, qty);
                var basket = store.BasketDto(s);
                basket.Result = result;
                return Results.Json(basket, statusCode: result == eAddBasketResult.OK ? 200 : 400);
            }
        });

        app.MapPut("/api/Basket/AdditionalInfoEx", (BasketItemDTO item, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var line = store.Session(ctx).Basket.Lines.FirstOrDefault(l => l.Id == item.Id);
                if (line == null) return Results.NotFound();
                line.Info = item.AdditionalInfoEx ?? new();
                return Results.Ok();
            }
        });

        app.MapPost("/api/Basket/Reservation/{itemId:guid}", (Guid itemId, ReservationRequestDTO req, Store store) =>
        {
            lock (store.Sync)
            {
                if (store.FindProduct(itemId) == null || string.IsNullOrWhiteSpace(req.Email)) return Results.Json(-1);
                var r = new Store.ReservationRecord(store.Reservations.Count + 1, itemId, req.Name, req.Email, req.Mobile, req.Note);
                store.Reservations.Add(r);
                return Results.Json(r.Id);
            }
        });
    }
}
