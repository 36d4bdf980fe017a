/*
 * Renders an h3 heading whose text is set to the fixed value "New Product" each time parameters
 * are set, so any render shows that text.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class Product : ComponentBase
{
    private string productName;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h3");
        builder.AddContent(1, productName);
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        productName = "New Product";
    }
}
