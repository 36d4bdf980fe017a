using System.Net.Http.Json;
using Bunit;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using ShopLayout = DORRIMEX.CMS.Module.Shop.Layouts._2024;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>
/// The Shop layout's header shows the session's basket from the stand-in and the catalog's pages in
/// its menu popup; its side basket changes quantities, removes lines and empties after the confirm
/// dialog.
/// </summary>
public class BasketTests : ShopContext
{
    [Fact]
    public void Side_basket_changes_a_quantity_removes_a_line_and_empties_after_confirming()
    {
        AddToBasket(Adult, 1);
        AddToBasket(Programme, 1);
        var layout = Render<ShopLayout>(p => p.Add(l => l.Body, "<p>page</p>"));
        layout.WaitForAssertion(() => Assert.Contains("2 items", layout.Find("a.basket-text").TextContent));

        Act(layout, () => layout.Find("a.basket-text").Click());
        layout.WaitForAssertion(() => Assert.Contains("Reserved for", layout.Find("aside.basket-side-menu.show").TextContent));
        // Opening reloads the basket, then marks the page's body; a change made before that reload lands is drawn over by it.
        layout.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations["AddBodyClass"], i => i.Arguments[0] is true));
        Act(layout, () => layout.Find("aside .basket-item a.add").Click());
        layout.WaitForAssertion(() => Assert.Contains("£58", layout.Find("a.basket-text").TextContent));
        Act(layout, () => layout.FindAll("aside .basket-item a.remove")[1].Click());
        layout.WaitForAssertion(() => Assert.Single(layout.FindAll("aside .basket-item")));
        layout.WaitForAssertion(() => Assert.Contains("2 items", layout.Find("a.basket-text").TextContent));

        Act(layout, () => layout.Find("aside a.empty-basket").Click());
        layout.WaitForAssertion(() => Assert.Contains("Are you sure?", layout.Find(".reveal").TextContent));
        Act(layout, () => layout.FindAll(".reveal a.button").Single(a => a.TextContent == "Remove all").Click());
        layout.WaitForAssertion(() => Assert.Contains("You haven't added anything", layout.Find("aside").TextContent));
        Assert.Equal(0, Basket().TotalItems);
    }

    [Fact]
    public void Header_menu_popup_offers_the_catalog_pages_but_not_its_anchor()
    {
        Website.WebPage.Catalog = Server.GetFromJsonAsync<Catalog>("/demo/catalogs/catalog.json").Result;
        var layout = Render<ShopLayout>(p => p.Add(l => l.Body, "<p>page</p>"));

        Assert.Equal(["Home", "Shop", "Track days", "My account"], layout.FindAll("#menu-popup li a").Select(a => a.TextContent));
    }

    [Fact]
    public void Totals_count_child_lines_and_price_the_lines_of_every_level_and_delivery()
    {
        var child = new BasketItemDTO { QuantityRequired = 3, UnitPriceIncVat = 15, ChildItems = [new() { QuantityRequired = 1, UnitPriceIncVat = 5 }] };
        var pitch = new BasketItemDTO { QuantityRequired = 2, UnitPriceIncVat = 30, ChildItems = [child] };
        var programme = new BasketItemDTO { QuantityRequired = 1, UnitPriceIncVat = 8, ChildItems = [] };
        var basket = new BasketDTO
        {
            ItemGroups = [new() { Items = [pitch, programme] }],
            DeliveryOption = new BasketItemDTO { QuantityRequired = 1, UnitPriceIncVat = 3.5m }
        };

        Assert.Equal(6, basket.TotalItems);
        Assert.Equal(2 * 30 + 3 * 15 + 5 + 8 + 3.5m, basket.TotalPrice);

        // A line that comes without a child list still counts its own quantity.
        programme.ChildItems = null;
        Assert.Equal(6, basket.TotalItems);
    }
}
