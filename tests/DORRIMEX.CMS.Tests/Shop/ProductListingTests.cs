/*
 * Renders the product-listing widget on listings built with ShopContext's helpers, then checks
 * what the standard view shows and what reaches the basket on the in-process server. Each test
 * passes a ProductListing to _ProductListing, clicks its quantity and add links, and reads the
 * session's basket back over HTTP with Basket(). Where a message is checked, the layout's toast is
 * rendered before the listing.
 */
using Bunit;
using DORRIMEX.CMS.Module.Shop.Widgets;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>Shop._ProductListing with the standard view, adding to the stand-in's basket.</summary>
public class ProductListingTests : ShopContext
{
    [Fact]
    public void Listing_shows_rrp_sold_out_and_unpriced_variants_and_adds_to_the_basket()
    {
        // Three variants: one priced below its original price, one with no stock and one with no
        // price. Of these, only the first can be bought.
        var listing = Listing("Shop._ProductListing",
            Product("Admission", Variant(Adult, "Adult", 20, orig: 25)),
            Product("Paddock Pass", Variant(PaddockPass, "Paddock pass", 15, stock: 0)),
            Product("Champagne Lounge", Variant(ChampagneLounge, "Champagne lounge", null)));
        var (toast, _) = LayoutHosts();
        var page = Render<_ProductListing>(p => p.Add(c => c.Widget, listing));

        // The original price of 25 is shown after the price as the recommended retail price.
        Assert.Contains("(RRP £25.00)", page.Find(".web-price").TextContent);
        Assert.Contains("Sold out", page.Find(".quantity-container.no-add").TextContent);
        // Only the priced, in-stock variant gets a quantity picker and an add button, so the other
        // two variants add nothing here.
        Assert.Single(page.FindAll(".quantity-select"));
        Assert.Single(page.FindAll(".button-container"));

        // Variant() starts QuantityRequired at 1, so one click on the add link makes it 2, which
        // is the quantity the basket line must carry.
        page.Find(".quantity-select a.add").Click();
        page.Find(".button-container a").Click();

        toast.WaitForAssertion(() => Assert.Contains("Added to your basket", toast.Markup));
        var line = Basket().ItemGroups.Single().Items.Single();
        Assert.Equal(("Adult", 2), (line.Name, line.QuantityRequired));
    }

    [Fact]
    public void Quantity_stops_at_stock_and_purchase_limit_and_an_add_over_the_stock_is_not_sent()
    {
        // With stock 2 and a starting quantity of 1, a single click reaches the stock.
        var low = Variant(Adult, "Adult", 25, stock: 2);
        // With a purchase limit of 1, the starting quantity is already at the limit, so its add
        // link is disabled before any click.
        var limited = Variant(Programme, "Official programme", 8, max: 1);
        var page = Render<_ProductListing>(p => p.Add(c => c.Widget, Listing("Shop._ProductListing", Product("A", low), Product("B", limited))));
        var selects = page.FindComponents<_QuantitySelect>();

        selects[0].Find("a.add").Click();
        Assert.Equal(2, low.QuantityRequired);
        Assert.Contains("disabled", selects[0].Find("a.add").ClassName);
        Assert.Contains("disabled", selects[1].Find("a.add").ClassName);

        // The stock drops below the chosen quantity of 2 after rendering, so the add is checked
        // against stock at click time, not at render time.
        low.RemainingStock = 1;
        page.FindAll(".button-container a")[0].Click();

        // The variant never enters its adding state, and the basket stays empty, so no request
        // went out.
        Assert.False(low.Adding);
        Assert.Empty(Basket().ItemGroups);
    }

    [Fact]
    public void An_add_the_stand_in_refuses_shows_its_error_and_leaves_the_basket_empty()
    {
        var (toast, _) = LayoutHosts();
        // Locally the variant has the default stock of 100, so the listing sends the add and the
        // server's answer decides the result.
        var page = Render<_ProductListing>(p => p.Add(c => c.Widget, Listing("Shop._ProductListing", Product("Paddock Pass", Variant(PaddockPass, "Paddock pass", 15)))));

        page.Find(".button-container a").Click();

        // The toast shows the server's error code after the fixed prefix.
        SeesToast(toast, "Error adding to basket NoStock");
        Assert.Empty(Basket().ItemGroups);
    }
}
