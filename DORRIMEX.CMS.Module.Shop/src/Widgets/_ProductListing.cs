/*
 * Renders a product listing: an optional description as raw markup, then a container holding each
 * base product drawn by the inherited RenderProduct. Nothing renders when Widget or BaseProducts
 * is null or the list is empty.
 */
namespace DORRIMEX.CMS.Module.Shop.Widgets;

public class _ProductListing : ProductListingBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Widget?.BaseProducts?.Count() > 0)
        {
            if (!string.IsNullOrEmpty(Widget.Desc))
            {
                __builder.AddContent(0, (Microsoft.AspNetCore.Components.MarkupString)Widget.Desc);
            }
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "standard-product-view");
            foreach (var product in Widget.BaseProducts)
            {
                __builder.AddContent(3, RenderProduct(product));
            }
            __builder.CloseElement();
        }
    }
}
