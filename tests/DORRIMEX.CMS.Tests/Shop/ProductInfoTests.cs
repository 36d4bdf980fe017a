/*
 * Puts the product info widget into the Shop layout's body as a render fragment, so the widget and
 * the layout's side basket share one render tree. It then picks a colour and a size by their
 * buttons and adds the product to the basket. The test reads the chosen variant's name both in the
 * opened side basket and on the basket line.
 */
using Bunit;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Widgets;
using Microsoft.AspNetCore.Components;
using ShopLayout = DORRIMEX.CMS.Module.Shop.Layouts._2024;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>Shop._ProductInfo in the Shop layout: the attribute buttons choose the variant it adds.</summary>
public class ProductInfoTests : ShopContext
{
    [Fact]
    public void Attribute_buttons_choose_the_variant_which_is_added_and_the_side_basket_opens()
    {
        // n fills the last group of the id, giving each variant its own id, and the colour and
        // size become Attribute1 and Attribute2.
        ProductVariantDTO Hoodie(int n, string colour, string size)
        {
            var variant = Variant(new Guid($"21000000-0000-0000-0000-{n:D12}"), $"Team hoodie {colour} {size}", 45);
            (variant.Attribute1, variant.Attribute2) = (colour, size);
            return variant;
        }
        var hoodie = Product("Team Hoodie", Hoodie(1, "Black", "S"), Hoodie(2, "Black", "M"), Hoodie(4, "Red", "S"), Hoodie(5, "Red", "M"));
        hoodie.Attribute2 = "Size";
        hoodie.Pictures = [];
        RenderFragment body = b =>
        {
            b.OpenComponent<_ProductInfo>(0);
            b.AddAttribute(1, nameof(_ProductInfo.Widget), new ProductInfo { Product = hoodie });
            b.CloseComponent();
        };
        var layout = Render<ShopLayout>(p => p.Add(l => l.Body, body));

        // Only the Red S variant matches both buttons, so its name is the one expected in the
        // basket.
        layout.FindAll(".product-attribute a").Single(a => a.TextContent == "Red").Click();
        layout.FindAll(".product-attribute-size a").Single(a => a.TextContent == "S").Click();
        layout.Find(".product-basket-button a").Click();

        layout.WaitForAssertion(() => Assert.Contains("Team hoodie Red S", layout.Find("aside.basket-side-menu.show").TextContent));
        Assert.Equal("Team hoodie Red S", Basket().ItemGroups.Single().Items.Single().Name);
    }
}
