/*
 * Lets a visitor choose between reserving a camping pitch and camping in the unreserved area.
 * OnParametersSet picks, from the Page parameter's widgets, the first BasicPageInfo and the first
 * ProductListing for each of two template names. The tri-state _showPitchListing records which
 * listing is open: true for the pitch listing, false for the ticket listing, null for none.
 * BuildRenderTree draws a button for each listing found and renders the open listing inside the
 * "camping-options" div through RenderWidget. Each button's click handler toggles the flag and,
 * when it opens a listing, scrolls that div into view through JavaScript.
 */
using System.Linq;
using System.Threading.Tasks;

using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Shop;

namespace DORRIMEX.CMS.Module.Shop.Pages
{
    public class _CampingOptions : ComponentBase
    {
        [Parameter] public string? PageUrl { get; set; }
        [Inject] private IWebsiteService WebsiteService { get; set; } = null!;

        private BasicPageInfo? _basicPageInfo { get; set; }
        /// <summary>
        /// Null hides the pitch button; set only in OnParametersSet.
        /// </summary>
        private ProductListing? _pitchListing;
        /// <summary>
        /// Null hides the unreserved-area button; set only in OnParametersSet.
        /// </summary>
        private ProductListing? _ticketListing;

        [Parameter] public Common.CatalogPage? Page { get; set; } = null!;
        [Inject] private IJSRuntime JsRunTime { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"standard-product-view\"><div class=\"title\"><div class=\"text\"><h2>Weekend Camping Upgrades</h2></div></div></div>");
            if (_basicPageInfo != null)
            {
                // MainText is inserted as raw HTML, not encoded.
                builder.AddContent(1, new MarkupString(_basicPageInfo.MainText));
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "camping-options");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "grid-x grid-margin-x grid-margin-y");

            if (_pitchListing != null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "cell small-12 medium-6");
                builder.OpenElement(8, "a");
                // The pitch button is "success" unless the ticket listing is open. With the flag
                // null both buttons show "success"; with true the pitch button is "success" and
                // the other is "secondary".
                builder.AddAttribute(9, "class", "button large expanded " + (_showPitchListing != false ? "success" : "secondary"));
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickPitch));
                builder.AddMarkupContent(11, "<i class=\"fas fa-campground\"></i>\r\n                    ");
                builder.AddMarkupContent(12, "<span>I want to reserve an allocated pitch(es)</span>");
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_ticketListing != null)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "cell small-12 medium-6");
                builder.OpenElement(15, "a");
                // This is the mirror of the pitch button's rule: it is "success" unless the pitch
                // listing is open.
                builder.AddAttribute(16, "class", "button large expanded " + (_showPitchListing != true ? "success" : "secondary"));
                builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNonPitch));
                builder.AddMarkupContent(18, "<i class=\"fas fa-grill-hot\"></i>\r\n                    ");
                builder.AddMarkupContent(19, "<span>I want to camp in the unreserved area</span>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, "\r\n\r\n");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "id", "camping-options");
            // With the flag null the div stays empty. The flag only becomes true when a pitch
            // listing was found or through the pitch button, which is rendered only then; false
            // works the same way for the ticket listing.
            if (_showPitchListing == true)
            {
                builder.AddContent(23, RenderWidget(_pitchListing!));
            }
            else if (_showPitchListing == false)
            {
                builder.AddContent(24, RenderWidget(_ticketListing!));
            }
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // If Widgets is null, the fields keep their earlier values.
            if (Page?.Widgets == null) return;
            if (Page.Widgets.Count > 0)
            {
                _basicPageInfo = Page?.Widgets?.OfType<BasicPageInfo>().FirstOrDefault();
                // The template names must match exactly, including the "Shop." prefix.
                _pitchListing = Page?.Widgets?.OfType<ProductListing>().FirstOrDefault(a => a.Template == "Shop._CampingPitchListing"); 
                _ticketListing = Page?.Widgets?.OfType<ProductListing>().FirstOrDefault(a => a.Template == "Shop._ProductListing");

                // When exactly one listing exists, it is opened straight away. With both or
                // neither, the flag keeps its value, which starts as null.
                if (_pitchListing != null && _ticketListing == null)
                    _showPitchListing = true;
                else
                    if (_pitchListing == null && _ticketListing != null)
                        _showPitchListing = false;
            }
        }
        /// <summary>
        /// null means no listing is open; see the pitch and ticket branches in BuildRenderTree.
        /// </summary>
        private bool? _showPitchListing;

        private async Task OnClickPitch()
        {
            // A second click on the already open option closes it.
            if (_showPitchListing == true)
                _showPitchListing = null;

            else
            {
                _showPitchListing = true;
                // The id passed matches the div id set in BuildRenderTree. Because the handler is
                // an EventCallback bound to this component, the component re-renders once the task
                // completes.
                await JsRunTime.InvokeVoidAsync("ScrollElementIntoView", "camping-options");
            }
        }

        private async Task OnClickNonPitch()
        {
            if (_showPitchListing == false)
                _showPitchListing = null;
            else
            {
                // Switches directly from the pitch listing when it was open, replacing it in the
                // same div.
                _showPitchListing = false;
                await JsRunTime.InvokeVoidAsync("ScrollElementIntoView", "camping-options");
            }
        }
        /// <summary>
        /// Renders nothing when the template is empty or no component type is found for it;
        /// otherwise it renders that component and passes it the widget as its "Widget" parameter.
        /// </summary>
        private RenderFragment RenderWidget(PageWidget widget) => builder =>
        {
            if (!string.IsNullOrEmpty(widget.Template))
            {
                // The widget's template name is turned into a component type by
                // WebsiteService.GetWidgetType.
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
