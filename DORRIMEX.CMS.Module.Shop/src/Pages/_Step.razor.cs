/*
 * Renders the current sub-page's widgets in order, choosing a component type for each from its
 * template name and passing the widget as that component's Widget parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using System.Linq;

namespace DORRIMEX.CMS.Module.Shop.Pages;

public class _Step : ComponentBase
{
    [Parameter]
    public string PageUrl { get; set; }

    [Parameter]
    public CatalogPage Page { get; set; }

    [Inject]
    private IWebsiteService WebsiteService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Widgets are read from the website service's current sub-page; only PageWidget entries
        // for which both Show() and ShouldRender hold are kept.
        var widgets = WebsiteService.WebPage.Page.SubPage.Widgets?
            .OfType<PageWidget>()
            .Where(w => w.Show() && w.ShouldRender)
            .ToList();

        // A sub-page with no widget list renders nothing.
        if (widgets == null)
            return;

        foreach (var widget in widgets)
        {
            builder.AddContent(0, RenderWidget(widget));
        }
    }

    private RenderFragment RenderWidget(PageWidget widget)
    {
        return builder =>
        {
            // A widget with an empty template, or whose template the service maps to no type,
            // renders nothing.
            if (!string.IsNullOrEmpty(widget.Template))
            {
                var type = WebsiteService.GetWidgetType(widget.Template);
                if (type != null)
                {
                    builder.OpenComponent(0, type);
                    builder.AddAttribute(1, "Widget", widget);
                    builder.CloseComponent();
                }
            }
        };
    }
}
