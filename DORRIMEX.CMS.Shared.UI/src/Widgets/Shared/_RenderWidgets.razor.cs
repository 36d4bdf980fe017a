/*
 * Renders each widget of the current web page that passes its Show check and ShouldRender, as a
 * component whose type the website service resolves from the widget's Template, with the widget
 * passed in as its Widget parameter.
 */
using System.Linq;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Shared
{
    public class _RenderWidgets : ComponentBase
    {
        [Inject]
        private IWebsiteService WebsiteService { get; set; }

        [Parameter]
        public string PageUrl { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A missing service, page or widget list renders nothing.
            if (WebsiteService?.WebPage?.Page?.Widgets == null)
                return;

            var widgets = WebsiteService.WebPage.Page.Widgets
                .OfType<PageWidget>()
                .Where(w => w.Show() && w.ShouldRender)
                .ToList();

            foreach (var widget in widgets)
            {
                builder.AddContent(0, RenderWidget(widget));
            }
        }

        private RenderFragment RenderWidget(PageWidget widget) => builder =>
        {
            // Skip to next if no template is configured
            if (string.IsNullOrEmpty(widget.Template))
                return;

            // Get the type based on the widgets template
            System.Type widgetType = WebsiteService.GetWidgetType(widget.Template);

            // Skip to next if no widget type is found
            if (widgetType == null)
                return;

            var index = 0;
            builder.OpenComponent(index++, widgetType);
            // The resolved type must declare a parameter named Widget that accepts this object, or
            // the renderer throws when setting parameters.
            builder.AddAttribute(index++, nameof(IWidget.Widget), widget);
            builder.CloseComponent();
        };
    }
}
