// Stand-in for the CMS server, which is not in the tree: /api/Payment. Credits and vouchers are the
// CMS's own logic and really pay. Card payments go to the card provider, a billing service that
// can't be had: its stand-in below lets the flow run (script, device data, 3-D Secure) and then
// answers UNPAID, so no order is ever paid by card.
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.AspNetCore.Mvc;

namespace CmsServer.Endpoints;

public static class PaymentEndpoints
{
    public const string Unpaid = "The payment was not taken: the card provider stand-in takes no payments, so the order is unpaid.";

    public static void Map(WebApplication app)
    {
        app.MapPost("/api/Payment/Credit/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                return o == null || o.Confirmed || o.Customer == null ? Results.BadRequest() : Results.Json(store.UseCredit(o));
            }
        });

        app.MapPost("/api/Payment/Voucher/{orderId:guid}", (Guid orderId, [FromBody] string code, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                if (o == null || o.Confirmed) return Results.BadRequest();
                bool used = store.UseVoucher(o, code);
                return Results.Json(new RedeemVoucherDTO { AmountOutstanding = Store.Outstanding(o), Result = used ? ePaymentRequestResponse.Success : 0 });
            }
        });

        app.MapPost("/api/Payment/ProcessMoneyVouchersAndCredits/{orderId:guid}", (Guid orderId, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                return o == null ? Results.NotFound() : Results.Json(new AmountOutstandingDTO { AmountOutstanding = Store.Outstanding(o) });
            }
        });

        // Card provider stand-in, step 1: a payment request with device-data collection.
        app.MapPost("/api/Payment/Generate/{orderId:guid}", (Guid orderId, PaymentRequestDTO req, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
            {
                var o = store.FindOrder(store.Session(ctx), orderId);
                string error = o == null || o.Confirmed ? "Order not found"
                    : Store.Outstanding(o) <= 0 ? "Nothing to pay"
                    : string.IsNullOrWhiteSpace(req.SessionHRef) ? "Card details missing"
                    : string.IsNullOrWhiteSpace(req.CardHolderName) ? "Card holder name missing" : null;
                if (error != null) return Results.Json(new PaymentRequestResponseDTO { Error = error });
                var id = Guid.NewGuid();
                store.CardRequests[id] = orderId;
                return Results.Json(new PaymentRequestResponseDTO
                {
                    Id = id,
                    DDC = new DeviceDataCollectionDTO { JWT = id.ToString("N"), Bin = "400000", Url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/cardprovider/ddc" }
                });
            }
        });

        // Step 2: every card is challenged (3-D Secure), so the flow goes through Verify.
        app.MapPost("/api/Payment/Authenticate/{id:guid}", (Guid id, ThreeDDDCResponseDTO ddc, HttpContext ctx, Store store) =>
        {
            lock (store.Sync)
                return store.CardRequests.ContainsKey(id) ? Results.Json(new AuthenticatePaymentResponseDTO
                {
                    Outcome = "challenged",
                    Challenge = new ChallengeDTO { Reference = id.ToString("N"), Jwt = id.ToString("N"), Url = $"{ctx.Request.Scheme}://{ctx.Request.Host}/cardprovider/challenge" }
                }) : Results.NotFound();
        });

        app.MapPost("/api/Payment/Verify/{id:guid}", (Guid id, ChallengeResponseDTO challenge, Store store) =>
        {
            lock (store.Sync) return Results.Text(store.CardRequests.ContainsKey(id) ? "authenticated" : "authenticationFailed", "text/plain");
        });

        // The provider never pays: a non-empty answer is the error the page shows.
        app.MapPost("/api/Payment/Complete/{id:guid}", (Guid id) => Results.Text(Unpaid, "text/plain"));
        app.MapPost("/api/Payment/CompleteRecurring/{id:guid}", (Guid id) => Results.Text(Unpaid, "text/plain"));

        // The provider's checkout script: takes no card details, hands back a session reference.
        app.MapGet("/cardprovider/checkout.js", (HttpContext ctx) => Results.Text(
            "// Card provider stand-in of the CMS server stand-in: no card details are taken and no payment is made.\n" +
            "window.Worldpay = window.Worldpay || { checkout: { init: function (config, callback) {\n" +
            "  callback(null, {\n" +
            "    generateSessionState: function (cb) { cb(null, location.origin + '/cardprovider/sessions/' + Date.now()); },\n" +
            "    clearForm: function (cb) { if (cb) cb(); },\n" +
            "    remove: function () { }\n" +
            "  });\n" +
            "} } };\n", "text/javascript"));

        // The device-data collection page, posted Bin/JWT in a hidden iframe: reports completion to the page.
        app.MapPost("/cardprovider/ddc", (HttpContext ctx) => Results.Content(
            "<!DOCTYPE html><html><body><script>parent.postMessage(JSON.stringify({ MessageType: 'profile.completed', SessionId: '" +
            Guid.NewGuid() + "', Status: true }), '*');</script></body></html>", "text/html"));

        // The challenge page, posted JWT and MD (the shop's origin) in the modal's iframe: the
        // customer passes at once and the shop's page is told the transaction and MD back.
        app.MapPost("/cardprovider/challenge", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var md = System.Text.Json.JsonSerializer.Serialize(form["MD"].ToString());
            return Results.Content("<!DOCTYPE html><html><body><p>Card provider stand-in: challenge passed.</p><script>parent.postMessage(JSON.stringify({ TransactionId: '" +
                Guid.NewGuid() + "', MD: " + md + " }), " + md + ");</script></body></html>", "text/html");
        });
    }
}
