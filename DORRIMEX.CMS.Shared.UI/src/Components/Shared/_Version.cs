/*
 * Renders the configuration value under the "Version" key inside a div with id "version"; a
 * missing key leaves the span empty because the configuration indexer returns null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Shared.UI.Components.Shared;

public class _Version : ComponentBase
{
    [Inject] private IConfiguration Configuration { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "version");
        builder.OpenElement(2, "span");
        builder.AddContent(3, Configuration["Version"]);
        builder.CloseElement();
        builder.CloseElement();
    }
}
