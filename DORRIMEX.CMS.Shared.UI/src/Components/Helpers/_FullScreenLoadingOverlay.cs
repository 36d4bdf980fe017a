/*
 * Renders an overlay div whose "show" class follows Visible, and wraps Content in an "info" div
 * when one is given; the element stays in the markup when hidden, so showing and hiding rely on
 * the class alone.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers;

public class _FullScreenLoadingOverlay : ComponentBase
{
    [Parameter] public bool Visible { get; set; }
    [Parameter] public RenderFragment Content { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "basket-overlay " + (Visible ? "show" : ""));
        if (Content != null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "info");
            builder.AddContent(4, Content);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
