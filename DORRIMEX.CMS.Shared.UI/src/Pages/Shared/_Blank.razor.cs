/*
 * Renders a page with no frame of its own, handing PageUrl straight to _RenderWidgets as its only
 * child, so the output is whatever that component draws for the URL.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Pages.Shared
{
    public class _Blank : ComponentBase
    {
        [Parameter]
        public string PageUrl { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<_RenderWidgets>(0);
            builder.AddComponentParameter(1, "PageUrl", PageUrl);
            builder.CloseComponent();
        }
    }
}
