// Stand-in for the CMS server, which is not in the tree: /api/AllocatedAreas (pick a seat or pitch
// on an SVG map for the basket lines that need one).
using System.Text;
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Shop;

namespace CmsServer.Endpoints;

public static class AllocatedAreasEndpoints
{
    public static void Map(WebApplication app)
    {
        // The next basket line still needing spots; 204 when none does.
        app.MapGet("/api/AllocatedAreas/Load", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var needing = store.Session(ctx).Basket.Lines
                    .Where(l => l.Product.NeedsToPickSpots && store.FindLayout(l.Product.LayoutId) != null && l.SpotIds.Count < l.Quantity).ToList();
                if (needing.Count == 0) return Results.NoContent();
                var line = needing[0];
                var layout = store.FindLayout(line.Product.LayoutId);
                return Results.Json(new PickYourSpotDTO
                {
                    HasMoreToPick = needing.Count > 1,
                    BaseProductName = line.Product.Name,
                    SpotName = layout.SpotName,
                    ApplyRules = layout.ApplyRules,
                    LayoutId = layout.Id,
                    SvgMap = Svg(store, layout, line),
                    SpotsToPick = Enumerable.Range(0, line.Quantity).Select(i => new SpotToPickDTO
                    {
                        BasketItemId = line.Id,
                        SpotId = i < line.SpotIds.Count ? line.SpotIds[i] : null,
                        Ref = i < line.SpotIds.Count ? store.FindSpot(line.SpotIds[i]).Spot?.Ref : null
                    }).ToList()
                });
            }
        });

        // Each spot: 0 held for the line, 1 taken by someone else, -1 error.
        app.MapPut("/api/AllocatedAreas/Spots", (List<SpotToPickDTO> spots, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                foreach (var spot in spots)
                {
                    spot.Result = spot.SpotId == null ? -1 : Select(store, s, spot.BasketItemId, spot.SpotId.Value);
                    if (spot.SpotId != null) spot.Ref = store.FindSpot(spot.SpotId.Value).Spot?.Ref ?? spot.Ref;
                }
                if (s.Basket.Lines.Count > 0) s.Basket.Expiry = DateTime.UtcNow.AddMinutes(store.BasketMinutes);
                return Results.Json(spots);
            }
        });

        app.MapPut("/api/AllocatedAreas/Spot/{spotId:guid}/{basketItemId:guid}", (Guid spotId, Guid basketItemId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync) return Results.Json(Select(store, store.Session(ctx), basketItemId, spotId));
        });

        app.MapDelete("/api/AllocatedAreas/Spot/{spotId:guid}/{basketItemId:guid}", (Guid spotId, Guid basketItemId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var line = store.Session(ctx).Basket.Lines.FirstOrDefault(l => l.Id == basketItemId);
                if (line == null || !line.SpotIds.Contains(spotId)) return Results.NotFound();
                store.ReleaseSpot(line, spotId);
                return Results.Ok();
            }
        });
    }

    private static int Select(Store store, Session s, Guid basketItemId, Guid spotId)
    {
        var line = s.Basket.Lines.FirstOrDefault(l => l.Id == basketItemId);
        var (layout, spot) = store.FindSpot(spotId);
        if (line == null || spot == null || layout.Id != line.Product.LayoutId) return -1;
        if (line.SpotIds.Contains(spotId)) return 0;
        if (store.SpotsSold.ContainsKey(spotId) || store.SpotHolds.ContainsKey(spotId)) return 1;
        if (line.SpotIds.Count >= line.Quantity) return -1;
        store.SpotHolds[spotId] = line.Id;
        line.SpotIds.Add(spotId);
        return 0;
    }

    /// <summary>
    /// The layout as an SVG grid: each spot is a rect with class "seat" (plus "booked" when taken
    /// by others, "selected" when held by this line), id = the spot's Guid and data-ref = its name.
    /// </summary>
    private static string Svg(Store store, Layout layout, Line line)
    {
        const int size = 26, gap = 6, margin = 30;
        var sb = new StringBuilder();
        sb.Append($"<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"allocated-area\" viewBox=\"0 0 {margin * 2 + layout.Columns * (size + gap)} {margin * 2 + layout.Rows.Count * (size + gap)}\">");
        sb.Append("<style>.seat{fill:#6a6;cursor:pointer}.seat.booked{fill:#bbb;cursor:default}.seat.selected{fill:#36c}</style>");
        sb.Append($"<text x=\"{margin}\" y=\"18\" font-size=\"14\">{System.Net.WebUtility.HtmlEncode(layout.Name)}</text>");
        for (int r = 0; r < layout.Rows.Count; r++)
            sb.Append($"<text x=\"8\" y=\"{margin + r * (size + gap) + 18}\" font-size=\"12\">{layout.Rows[r]}</text>");
        foreach (var spot in layout.Spots)
        {
            var state = line.SpotIds.Contains(spot.Id) ? " selected"
                : store.SpotsSold.ContainsKey(spot.Id) || store.SpotHolds.ContainsKey(spot.Id) ? " booked" : "";
            sb.Append($"<rect id=\"{spot.Id}\" class=\"seat{state}\" data-ref=\"{spot.Ref}\" x=\"{margin + (spot.Column - 1) * (size + gap)}\" y=\"{margin + spot.Row * (size + gap)}\" width=\"{size}\" height=\"{size}\" rx=\"4\"><title>{spot.Ref}</title></rect>");
        }
        return sb.Append("</svg>").ToString();
    }
}
