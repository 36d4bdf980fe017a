/*
 * Writes the widget's Html straight into the page as raw markup, with no wrapping element and no
 * encoding.
 */
using DORRIMEX.CMS.Common.Widgets;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Shared;

public class _BasicNoMarkup : ComponentBase
{
    [Parameter]
    public PageWidget Widget { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, (MarkupString)Widget.Html);
    }
}
