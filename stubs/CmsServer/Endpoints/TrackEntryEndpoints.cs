// Stand-in for the CMS server, which is not in the tree: /api/TrackEntry (calendar, order groups,
// participants and their check-in, slot swaps), /api/Product/TrackEntry and /TrackEntryInsurance,
// and /api/Basket/AddTrackEntry.
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Common;
using DORRIMEX.CMS.Common.DTOs.Event;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer;

public static partial class CmsServerApp
{
    static partial void MapTrackEntry(WebApplication app)
    {
        app.MapGet("/api/TrackEntry/Events", (Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(store.TrackEntry.Events.OrderBy(e => e.Date).Select(e =>
                {
                    var prices = e.Groups.SelectMany(g => g.Variants).Select(store.FindProduct).Where(p => p?.Price != null).Select(p => p.Price.Value).ToList();
                    return new EventInfoDTO
                    {
                        Id = e.Id, Date = e.Date, Name = e.Name, Venue = e.Venue, CircuitLayout = e.CircuitLayout,
                        SubClassification = e.SubClassification, MoreInfoUrl = e.MoreInfoUrl, CurrencyCode = e.CurrencyCode,
                        MinUnitPriceIncVat = prices.Count > 0 ? prices.Min() : null,
                        MaxUnitPriceIncVat = prices.Count > 0 ? prices.Max() : null
                    };
                }).ToList());
            }
        });

        #region Product and basket

        // The prices and stock of the groups' variants, the same the basket charges.
        app.MapPost("/api/Product/TrackEntry", (List<Guid> groupIds, Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(new TrackEntryEventDataDTO
                {
                    VehicleMakes = store.TrackEntry.VehicleMakes.Select(m => new VehicleMakeDTO { Id = m.Id, Name = m.Name }).ToList(),
                    Groups = groupIds.Select(store.FindTrackGroup).Where(g => g != null).Select(g => new TrackEntryGroupDataDTO
                    {
                        GroupId = g.Id,
                        ProductData = g.Variants.Select(store.FindProduct).Where(p => p != null).Select(p => new ProductDataRequestDTO
                        {
                            ItemId = p.ItemId, UnitPriceIncVAT = p.Price, GatePriceIncVat = p.GatePrice, StockRemaining = store.Remaining(p),
                            SkuName = p.SkuName, Skus = p.Skus, SkuShowBreakpoint = p.SkuShowBreakpoint, MaxReservations = p.MaxReservations
                        }).ToList()
                    }).ToList()
                });
            }
        });

        app.MapPost("/api/Product/TrackEntryInsurance", (List<Guid> eventIds, Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(store.TrackEntry.Events.Where(e => eventIds.Contains(e.Id)).SelectMany(e => e.Insurance).Distinct()
                    .Select(store.FindProduct).Where(p => p != null).Select(store.TrackVariantDto).ToList());
            }
        });

        // One place in the group for the person on the booking form; the answer offers the
        // product's optional extras with the entries that say which details each needs.
        app.MapPost("/api/Basket/AddTrackEntry/{groupId:guid}", (Guid groupId, ProductVariantDTO variant, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                var group = store.FindTrackGroup(groupId);
                if (group == null || !group.Variants.Contains(variant.ItemId))
                    return Results.Json(store.AddResponse(s, eAddBasketResult.NoGroupFound, null));
                variant.Id = null;
                variant.ParentBasketItemId = null;
                variant.QuantityRequired = 1;
                variant.AdditionalInfoEx = Store.TrackEntryInfo(variant.AdditionalInfoEx ?? new());
                var result = store.AddToBasket(s, new[] { variant }, null, out var line);
                var response = store.AddResponse(s, result, line);
                if (line != null)
                    response.OptionalExtras = line.Product.OptionalExtras.Select(store.FindProduct).Where(p => p != null).Select(store.TrackVariantDto).ToList();
                return Results.Json(response);
            }
        });

        #endregion

        #region Order groups

        app.MapGet("/api/TrackEntry/Basic/Order/{orderGroupId:guid}", (Guid orderGroupId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var og = store.FindTrackOrder(orderGroupId);
                return og == null ? Results.NotFound() : Results.Json(store.OrderManageDto(og, store.Session(ctx).Customer, false));
            }
        });

        app.MapGet("/api/TrackEntry/Basic/OrderItem/{orderItemId:guid}", (Guid orderItemId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var item = store.FindTrackItem(orderItemId);
                return item.Order == null ? Results.NotFound() : Results.Json(store.OrderManageDto(item.Order, store.Session(ctx).Customer, false));
            }
        });

        // The order group's link is its key: any signed-in customer who has it manages the group.
        app.MapGet("/api/TrackEntry/Order/{orderGroupId:guid}", (Guid orderGroupId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var customer = store.Session(ctx).Customer;
                if (customer == null) return Results.Unauthorized();
                var og = store.FindTrackOrder(orderGroupId);
                return og == null ? Results.NotFound() : Results.Json(store.OrderManageDto(og, customer, true));
            }
        });

        // Invite, claim, remove, or medical and dietary notes: the slot's person becomes the one sent.
        app.MapPut("/api/TrackEntry/Participant/{orderItemId:guid}", (Guid orderItemId, EventManageDTO.ParticipantDTO sent, HttpContext ctx, Store store, ILogger<Store> log) =>
        {
            lock (store.Sync)
            {
                if (store.Session(ctx).Customer == null) return Results.Unauthorized();
                var (og, slot, p) = store.FindTrackItem(orderItemId);
                if (og == null) return Results.Json(-1);
                bool newInvite = sent.Id != null && !string.IsNullOrWhiteSpace(sent.Email) && (p.Id != sent.Id || p.Email != sent.Email);
                if (p.Id != sent.Id || sent.Id == null) p.CheckedIn = null;
                p.Id = sent.Id;
                p.Firstname = sent.Firstname;
                p.Lastname = sent.Lastname;
                p.Email = sent.Email?.Trim();
                p.Invited = sent.Id == null ? null : sent.Invited ?? p.Invited ?? DateTime.UtcNow;
                p.MedicalInfo = sent.MedicalInfo;
                p.DietaryInfo = sent.DietaryInfo;
                if (sent.Id == null) store.CheckIns.Remove(p.OrderItemId ?? slot.Id);
                // The real server emails the check-in link; the stand-in writes it to the console.
                if (newInvite)
                    log.LogWarning("Check-in link for {Email}: /check-in?id={Id}", p.Email, p.OrderItemId ?? slot.Id);
                return Results.Json(0);
            }
        });

        app.MapGet("/api/TrackEntry/Participant/{orderItemId:guid}", (Guid orderItemId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var customer = store.Session(ctx).Customer;
                if (customer == null) return Results.Unauthorized();
                var (og, slot, p) = store.FindTrackItem(orderItemId);
                return og == null || p.Id == null ? Results.NotFound() : Results.Json(store.CheckInDto(slot, p, customer));
            }
        });

        // Only the invited person checks in; the first check-in stamps the time.
        app.MapPost("/api/TrackEntry/Participant/{orderItemId:guid}", (Guid orderItemId, CheckInParticipantDTO details, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var customer = store.Session(ctx).Customer;
                var (og, slot, p) = store.FindTrackItem(orderItemId);
                if (og == null || p.Id == null) return Results.Json(-1);
                if (customer == null || !string.Equals(customer.Email, p.Email, StringComparison.OrdinalIgnoreCase)) return Results.Json(-3);
                p.Firstname = details.Firstname;
                p.Lastname = details.Surname;
                p.MedicalInfo = details.MedialInformation;
                p.DietaryInfo = details.DietaryInformation;
                p.CheckedIn ??= DateTime.UtcNow;
                details.Email = p.Email;
                details.CheckedIn = p.CheckedIn;
                store.CheckIns[p.OrderItemId ?? slot.Id] = details;
                return Results.Json(0);
            }
        });

        #endregion

        #region Moves

        // Drag and drop: the two slots of one event trade places (group and position).
        app.MapPut("/api/TrackEntry/Slot/{sourceSlotId:guid}", (Guid sourceSlotId, [FromBody] Guid targetSlotId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                if (store.Session(ctx).Customer == null) return Results.Unauthorized();
                var og = store.TrackEntry.Orders.FirstOrDefault(o => o.Slots.Any(s => s.Id == sourceSlotId));
                var source = og?.Slots.First(s => s.Id == sourceSlotId);
                var target = og?.Slots.FirstOrDefault(s => s.Id == targetSlotId);
                if (target == null || source == target || store.TrackEventOf(source.GroupId) != store.TrackEventOf(target.GroupId))
                    return Results.Json(false);
                (source.GroupId, target.GroupId) = (target.GroupId, source.GroupId);
                (source.Position, target.Position) = (target.Position, source.Position);
                foreach (var p in Store.Participants(source)) p.GroupId = source.GroupId;
                foreach (var p in Store.Participants(target)) p.GroupId = target.GroupId;
                return Results.Json(true);
            }
        });

        // A spectator (an extra's person) moves to another slot of the same event.
        app.MapPut("/api/TrackEntry/OptionalExtra/{orderItemId:guid}", (Guid orderItemId, [FromBody] Guid targetSlotId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                if (store.Session(ctx).Customer == null) return Results.Unauthorized();
                var (og, from, p) = store.FindTrackItem(orderItemId);
                var to = og?.Slots.FirstOrDefault(s => s.Id == targetSlotId);
                if (to == null || p == from.MainParticipant || store.TrackEventOf(from.GroupId) != store.TrackEventOf(to.GroupId))
                    return Results.Json(false);
                from.AdditionalParticipants.Remove(p);
                to.AdditionalParticipants.Add(p);
                p.GroupId = to.GroupId;
                return Results.Json(true);
            }
        });

        #endregion
    }
}
