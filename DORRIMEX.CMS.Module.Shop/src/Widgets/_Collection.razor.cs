/*
 * Renders a collection grid for the widget's base products, with a loading indicator shown instead
 * whenever the code is not running on the browser platform. In the browser, each product becomes a
 * link tile with an image, its name and a price component, beside a static filter panel. The only
 * state is _hoveredProduct, which the tile's mouse handlers set and clear. When SwapImagesOnHover
 * is on, it selects the second picture for the tile under the pointer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DORRIMEX.CMS.Module.Shop.Components;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Module.Shop.Widgets;

public class _Collection : ProductListingBase
{
    /// <summary>
    /// The product under the pointer, compared by reference when choosing a tile's image.
    /// </summary>
    private DORRIMEX.CMS.Common.DTOs.Product.ProductInfoDTO _hoveredProduct;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "grid-container");

            // Outside the browser platform, for example while rendering on a server, only the
            // loading component and an empty progress text are rendered; the product grid appears
            // only when the code runs in the browser.
            if (!(RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser"))))
            {
                __builder.OpenComponent<_Loading>(2);
                __builder.CloseComponent();
                __builder.AddMarkupContent(3, "\r\n        <div class=\"loading-progress-text\"></div>");
            }
            else
            {
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "collection-wrapper");
                // The filter panel is fixed markup; its entries are not taken from the products.
                __builder.AddMarkupContent(6, "<div class=\"filters\"><h4>Filter</h4>\r\n                <ul class=\"filter-list\"><li>Product Type</li>\r\n                    <li>Colour</li>\r\n                    <li>Circuit</li>\r\n                    <li>Size</li>\r\n                    <li>Price</li>\r\n                    <li>Collection</li></ul></div>\r\n            ");
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "collection");
                foreach (DORRIMEX.CMS.Common.DTOs.Product.ProductInfoDTO product in Widget.BaseProducts)
                {
                    {
                        // Example: with pictures a, b and c the tile shows a, or b while hovered
                        // with swapping on. A single picture always gives a, and no pictures gives
                        // a null src.
                        string image = product.Pictures?.FirstOrDefault()?.Url;
                        if (Widget.SwapImagesOnHover && _hoveredProduct == product)
                        {
                            if (product.Pictures?.Count > 1)
                            {
                                image = product.Pictures[1].Url;
                            }
                        }

                        __builder.OpenElement(9, "a");
                        __builder.AddAttribute(10, "class", "collection-listing");
                        __builder.AddAttribute(11, "href", product.Url);
                        __builder.OpenElement(12, "div");
                        __builder.AddAttribute(13, "class", "listing-image");
                        // Each mouse event goes through an EventCallback, which re-renders the
                        // component; this is how the swapped image appears and then reverts on
                        // mouseout.
                        __builder.AddAttribute(14, "onmouseover", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _hoveredProduct = product));
                        __builder.AddAttribute(15, "onmouseout", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => _hoveredProduct = null));
                        __builder.OpenElement(16, "img");
                        __builder.AddAttribute(17, "src", image);
                        __builder.AddAttribute(18, "title", product.Name);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(19, "\r\n                    ");
                        __builder.OpenElement(20, "div");
                        __builder.AddAttribute(21, "class", "listing-details");
                        __builder.OpenElement(22, "h4");
                        __builder.AddContent(23, product.Name);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(24, "\r\n                        ");
                        __builder.OpenElement(25, "div");
                        __builder.AddAttribute(26, "class", "price");
                        __builder.OpenComponent<_BaseProductPrice>(27);
                        __builder.AddComponentParameter(28, "Product", product);
                        // The price is shown with zero decimal places, together with any price
                        // reduction description.
                        __builder.AddComponentParameter(29, "DecimalPoints", 0);
                        __builder.AddComponentParameter(30, "ShowPriceReductionDesc", true);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }

                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }
    }
}
