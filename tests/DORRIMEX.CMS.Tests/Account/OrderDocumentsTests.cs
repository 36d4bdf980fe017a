using System.Net.Http.Json;
using DORRIMEX.CMS.Tests.Support;
using static DORRIMEX.CMS.Tests.Shop.ShopContext;
using static Microsoft.Playwright.Assertions;

namespace DORRIMEX.CMS.Tests.Account;

/// <summary>
/// A confirmed order's payment receipt and e-documents, which render only in WebAssembly, in the
/// program in Chromium, signed in as the customer who ordered.
/// </summary>
[Collection("Browser")]
public class OrderDocumentsTests(ProgramInBrowser program)
{
    /// <summary>An order of the basket, paid by card and confirmed at the stand-in.</summary>
    private async Task<Guid> PaidOrder(HttpClient session, params (Guid ItemId, int Quantity)[] lines)
    {
        foreach (var (itemId, quantity) in lines)
            await session.PostAsJsonAsync("/api/Basket/AddProductVariant?promoCode=", new { itemId, quantityRequired = quantity });
        var orderId = Guid.Parse(await (await session.PostAsync("/api/Checkout", null)).Content.ReadAsStringAsync());
        var order = program.Store.Orders[orderId];
        // Paying the whole outstanding amount first is what lets the PUT below confirm the order.
        program.Store.AddPayment(order, "Card", CmsServer.Model.Store.Outstanding(order));
        // The PUT answers true only when the order is confirmed.
        Assert.True(await (await session.PutAsync("/api/Checkout/" + orderId, null)).Content.ReadFromJsonAsync<bool>());
        return orderId;
    }

    [Fact]
    public async Task The_receipt_lists_the_lines_and_the_VAT_of_each_rate()
    {
        var (page, session) = await program.SignedIn("bob@example.com");
        var orderId = await PaidOrder(session, (Adult, 2), (Programme, 1));

        await page.GotoAsync($"{program.Origin}/payment-receipt?orderId={orderId}");

        await Expect(page.Locator(".payment-receipt .group-name")).ToHaveTextAsync(["Summer Classic - Silverbrook Circuit, Northshire", "Shop"]);
        Assert.Equal(["Adult", "2", "20%", "£25.00", "£50.00", "Shop", "Official programme", "1", "20%", "£8.00", "£8.00"],
            (await page.Locator(".product-table p:not(.header)").AllInnerTextsAsync()).Skip(1).Select(t => t.Trim()));
        // Prices include VAT. Here 2 × £25 + £8 = £58 gross, and 58 / 6 = 9.666…, so the VAT is
        // £9.67.
        await Expect(page.Locator(".payment-receipt .row", new() { HasText = "VAT (20%)" })).ToContainTextAsync("£9.67");
    }

    [Fact]
    public async Task The_e_documents_list_the_orders_tickets_with_their_links_and_an_iPhone_gets_the_wallet_passes()
    {
        const string iPhone = "Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) Version/17.0 Mobile/15E148 Safari/604.1";
        // With an iPhone user agent the page also offers Apple Wallet passes.
        var (page, session) = await program.SignedIn("bob@example.com", iPhone);
        var orderId = await PaidOrder(session, (Adult, 1));

        await page.GotoAsync($"{program.Origin}/e-documents?orderId={orderId}");

        var row = page.Locator(".e-documents-container .row");
        await Expect(row.Locator(".product-name")).ToHaveTextAsync("Admission Adult");
        Assert.EndsWith($"/api/eDocument/PdfAll/{orderId}/en", await page.Locator("a.button.large").GetAttributeAsync("href"));
        Assert.EndsWith($"/api/eDocument/AppleAll/{orderId}/en", await page.Locator(".grid-x > .cell > a.add-to-wallet.apple").GetAttributeAsync("href"));
        // The links are fetched with her signed-in session, as the documents belong to her order.
        var pdf = await session.GetAsync(await row.Locator(".icon a").GetAttributeAsync("href"));
        var pass = await session.GetAsync(await row.Locator("a.add-to-wallet.apple").GetAttributeAsync("href"));
        Assert.Equal(("application/pdf", "application/vnd.apple.pkpass"), (pdf.Content.Headers.ContentType.MediaType, pass.Content.Headers.ContentType.MediaType));
    }
}
