// Stand-in for the CMS server, which is not in the tree: /api/Checkout (the summary's
// recommendations, orders built from the basket, delivery, addresses, discount codes, gift
// recipients, confirmation).
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Catalog;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer.Endpoints;

public static class CheckoutEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/Checkout/Summary", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                // Recommended: the optional extras of the basket's products that are not in it yet.
                var extras = s.Basket.Lines.SelectMany(l => l.Product.OptionalExtras).Distinct()
                    .Where(id => s.Basket.Lines.All(l => l.Product.ItemId != id)).Select(store.FindProduct).Where(p => p?.Price != null)
                    .Select(p => new ProductInfoDTO { BaseProductId = p.BaseProductId ?? p.ItemId, Name = p.Name, Category = p.Category, Description = p.Description, CurrencyCode = p.CurrencyCode, Variants = new() { store.VariantDto(p) } })
                    .ToList();
                return Results.Json(new SummaryDTO
                {
                    RecommendProducts = extras.Count == 0 ? new() : new() { new CollectionDTO { Name = "You may also like", Products = extras } },
                    DataProtectionOptions = AccountEndpoints.ProtectionOptions(store, s.Customer),
                    Prerequisites = store.Data.Prerequisites.Select(p => new SummaryDTO.PrerequisiteDTO { Text = p.Text, Order = p.Order }).ToList()
                });
            }
        });

        // Raw: the new order's id, or ERR1 (basket empty or expired) / ERR2 (not logged in).
        app.MapPost("/api/Checkout", (HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var s = store.Session(ctx);
                if (s.Customer == null) return Results.Text("ERR2", "text/plain");
                if (s.Basket.Lines.Count == 0) return Results.Text("ERR1", "text/plain");
                return Results.Text(store.CreateOrder(s).PublicId.ToString(), "text/plain");
            }
        });

        app.MapGet("/api/Checkout/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                return o == null ? Results.NotFound() : Results.Json(Dto(store, o, ctx));
            }
        });

        app.MapPut("/api/Checkout/Delivery/{orderId:guid}", (Guid orderId, [FromBody] Guid deliveryId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                var option = store.Data.DeliveryOptions.FirstOrDefault(d => d.Id == deliveryId);
                if (o == null || o.Confirmed || (option == null && deliveryId != Guid.Empty)) return Results.BadRequest();
                o.Delivery = option;
                return Results.Text("", "text/plain");
            }
        });

        app.MapPut("/api/Checkout/DeliveryAddress/{orderId:guid}", (Guid orderId, DeliveryInfoDTO info, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null) return Results.NotFound();
                o.DeliveryName = info.Name ?? o.DeliveryName;
                o.DeliveryAddress = info.Address ?? o.DeliveryAddress;
                return Results.Ok();
            }
        });

        app.MapPut("/api/Checkout/InvoiceAddress/{orderId:guid}", (Guid orderId, AddressDTO address, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null) return Results.NotFound();
                o.InvoiceAddress = address;
                return Results.Ok();
            }
        });

        // A known code applies once per order; anything else is ErrorUNKNOWN.
        app.MapPut("/api/Checkout/DiscountCode/{orderId:guid}", (Guid orderId, [FromBody] string code, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                var found = store.FindCode(code);
                if (o == null || o.Confirmed || found == null || o.Promos.Contains(found) || Store.Discount(o, found) <= 0)
                    return Results.Json(ePromoCodeResult.ErrorUNKNOWN);
                o.Promos.Add(found);
                return Results.Json(ePromoCodeResult.Success);
            }
        });

        app.MapPost("/api/Checkout/Recipients/{orderId:guid}", (Guid orderId, List<GiftRecipientDTO> recipients, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null || recipients.Any(r => o.Lines.All(l => l.Id != r.OrderItemId))) return Results.Json(false);
                o.Recipients.RemoveAll(r => recipients.Any(n => n.OrderItemId == r.OrderItemId));
                o.Recipients.AddRange(recipients);
                return Results.Json(true);
            }
        });

        // Confirms a paid order; idempotent.
        app.MapPut("/api/Checkout/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                return o == null ? Results.NotFound() : Results.Json(store.Confirm(o));
            }
        });

        // Always 200: an unknown or unconfirmed order answers alreadySent, which sends the page home.
        app.MapGet("/api/Checkout/Success/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null || !o.Confirmed)
                    return Results.Json(new CheckoutSuccessDTO { AlreadySent = true, OrderId = orderId, FeedbackOptions = new() });
                var dto = new CheckoutSuccessDTO
                {
                    AlreadySent = o.SuccessShown,
                    Basket = store.BasketDto(o.Lines, null, o),
                    OrderRef = o.Ref,
                    OrderId = o.PublicId,
                    FeedbackOptions = store.Data.FeedbackOptions
                };
                o.SuccessShown = true;
                return Results.Json(dto);
            }
        });

        app.MapPost("/api/Checkout/FeedbackAnswer/{orderId:guid}", (Guid orderId, FeedbackAnswerDTO answer, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null) return Results.NotFound();
                o.Feedback = answer;
                return Results.Ok();
            }
        });
    }

    public static CheckoutDTO Dto(Store store, Order o, HttpContext ctx) => new()
    {
        OrderId = o.PublicId,
        CardHolderName = o.Customer?.FullName,
        AmountOutstanding = Store.Outstanding(o),
        TotalCreditAvailable = store.LiveCredits(o.Customer, o.CurrencyCode).Sum(c => c.AmountRemaining),
        TandCs = store.Data.TermsAndConditions,
        DeliveryOptions_Postage = store.Data.DeliveryOptions.Select(d => new DeliveryOptionDTO
        {
            Id = d.Id, Name = d.Name, UnitPriceIncVAT = d.UnitPriceIncVAT, Description = d.Description,
            Electronic = d.Electronic, AllowedCountries = d.AllowedCountries ?? new()
        }).ToList(),
        // Electronic items are being posted when a postal option is chosen though nothing needs post.
        PostingElectronicItems = o.Delivery is { Electronic: false } && o.Lines.All(l => l.Product.CanBeDeliveredElectronic),
        DeliveryAddress = o.DeliveryAddress ?? new AddressDTO { Country = new CountryDTO() },
        DeliveryName = o.DeliveryName,
        InvoiceAddress = o.InvoiceAddress,
        // The card provider stand-in (PaymentEndpoints): its script and key.
        IntergrationKey = "stand-in",
        IntergrationUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/cardprovider/checkout.js",
        Basket = store.BasketDto(o.Lines, null, o),
        PromoCodesApplied = o.Promos.Select(p => new CheckoutDTO.PromoCodeDTO { Code = p.Code, Description = p.Description }).ToList(),
        PreAuthedPayments = o.Payments.Select(p => new CheckoutDTO.PreAuthPaymentDTO { Type = p.Type, Amount = p.Amount }).ToList(),
        GiftRecipients = o.Lines.Where(l => l.Product.RecipientRequired).Select(l =>
            o.Recipients.FirstOrDefault(r => r.OrderItemId == l.Id)
            ?? new GiftRecipientDTO { OrderItemId = l.Id, CatalogItemId = l.Product.ItemId, ProductName = l.Product.Name }).ToList(),
        ValidationErrors = new(),
        Installments = new()
    };
}
