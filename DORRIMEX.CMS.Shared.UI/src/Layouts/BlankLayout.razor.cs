/*
 * Lays out a page as its body alone, rendering the routed content with no surrounding markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Layouts
{
    public class BlankLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Body);
        }
    }
}
