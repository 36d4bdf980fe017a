/*
 * Opens the collection page in the shared browser fixture, waits for the tiles' prices, checks
 * each tile's href in page order, then follows the first tile and checks that its product page
 * renders its attribute buttons.
 */
using DORRIMEX.CMS.Tests.Support;
using static Microsoft.Playwright.Assertions;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>Shop._Collection, which loads its prices only in WebAssembly, in the program in Chromium.</summary>
[Collection("Browser")]
public class CollectionTests(ProgramInBrowser program)
{
    [Fact]
    public async Task The_tiles_show_the_prices_and_link_to_the_product_pages()
    {
        var (page, _) = await program.Visitor();
        await page.GotoAsync(program.Origin + "/collection");

        var tiles = page.Locator("a.collection-listing");
        // ToHaveTextAsync retries until the prices appear, which covers their loading after the
        // app starts.
        await Expect(tiles.Locator(".price")).ToHaveTextAsync(["£45", "£15"]);
        Assert.Equal(["/product-hoodie", "/shop-offers"], await tiles.EvaluateAllAsync<string[]>("tiles => tiles.map(t => t.getAttribute('href'))"));

        await tiles.First.ClickAsync();
        await Expect(page).ToHaveURLAsync(program.Origin + "/product-hoodie");
        await Expect(page.Locator(".product-attribute a")).ToHaveTextAsync(["Black", "Red"]);
    }
}
