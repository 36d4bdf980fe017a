/*
 * Runs the built program in a real browser through Playwright. The basket is filled through the
 * signed-in session's HTTP client, then the page is driven by clicks and checked with Playwright's
 * retrying expectations.
 */
using System.Net.Http.Json;
using DORRIMEX.CMS.Tests.Support;
using static Microsoft.Playwright.Assertions;

namespace DORRIMEX.CMS.Tests.Checkout;

/// <summary>The Shop._Summary widget, which renders only in WebAssembly, in the program in Chromium.</summary>
[Collection("Browser")]
public class ShopSummaryTests(ProgramInBrowser program)
{
    [Fact]
    public async Task The_basket_column_follows_a_recommended_product_added()
    {
        var (page, session) = await program.SignedIn("bob@example.com");
        // One Adult entry at 25 goes into the basket through the API before the page loads.
        await session.PostAsJsonAsync("/api/Basket/AddProductVariant?promoCode=", new { itemId = Shop.ShopContext.Adult, quantityRequired = 1 });
        await page.GotoAsync(program.Origin + "/track-entry/summary");

        var programme = page.Locator(".recommended-product", new() { HasText = "Official programme" });
        await programme.Locator(".details a.button").ClickAsync();
        await programme.Locator(".button-container a.button").ClickAsync();

        await Expect(page.Locator(".basket-container")).ToContainTextAsync("Official programme");
        // 25 for the entry plus 8 for the programme gives the 33 total.
        await Expect(page.Locator(".basket-container")).ToContainTextAsync("Total £33.00");
    }
}
