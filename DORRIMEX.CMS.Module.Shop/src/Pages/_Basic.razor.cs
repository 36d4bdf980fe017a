/*
 * Renders a basic content page from the current web page's widgets. OnParametersSet finds the
 * first BasicPageInfo widget, stores it in _basicPageInfo and sets its ShouldRender to false.
 * BuildRenderTree then reads that stored widget to draw, in order, an optional hero image, the
 * breadcrumbs, an optional title block with a logo, and finally the page's widgets through
 * _RenderWidgets. The breadcrumbs and the widgets are always rendered, so a page with no
 * BasicPageInfo still shows both.
 */
using System.Linq;

using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Module.Shop.Pages
{
    public class _Basic : ComponentBase
    {
        /// <summary>
        /// Passed unchanged to both _Breadcrumbs and _RenderWidgets.
        /// </summary>
        [Parameter] public string? PageUrl { get; set; }
        [Inject] private IWebsiteService WebsiteService { get; set; } = null!;

        /// <summary>
        /// Written by OnParametersSet and read by BuildRenderTree; null suppresses both the hero
        /// and the title block.
        /// </summary>
        private BasicPageInfo? _basicPageInfo { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // Clears any earlier BasicPageInfo; when the page has no widget list, or an empty one,
            // none is set.
            _basicPageInfo = null;
            if (WebsiteService?.WebPage?.Page?.Widgets == null) return;
            if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
            {
                // Only the first BasicPageInfo is taken; any later ones keep their ShouldRender
                // value.
                _basicPageInfo = WebsiteService?.WebPage?.Page?.Widgets?.OfType<BasicPageInfo>().FirstOrDefault();
                if (_basicPageInfo != null)
                    _basicPageInfo.ShouldRender = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var info = _basicPageInfo;

            // Example: HeaderText1 "Summer" and HeaderText2 "Festival" give the caption "Summer
            // Festival"; a null part concatenates as empty, leaving a trailing or leading space.
            if (!string.IsNullOrEmpty(info?.HeroImageUrl))
            {
                var caption = info.HeaderText1 + " " + info.HeaderText2;

                // Sequence numbers are fixed per call site rather than counted at run time, so the
                // renderer's diff can match frames between renders; a new call needs its own
                // unused number.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "hero-image with-bottom-border");
                builder.OpenElement(2, "picture");
                // The source goes before the img so the picture element uses the mobile image at
                // widths up to 40em and falls back to the img otherwise.
                if (!string.IsNullOrEmpty(info.HeroMobileImageUrl))
                {
                    builder.OpenElement(3, "source");
                    builder.AddAttribute(4, "media", "(max-width: 40em)");
                    builder.AddAttribute(5, "srcset", info.HeroMobileImageUrl);
                    builder.CloseElement();
                }
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "src", info.HeroImageUrl);
                builder.AddAttribute(8, "alt", caption);
                builder.AddAttribute(9, "title", caption);
                builder.CloseElement();
                builder.CloseElement();
                // The overlay div is a sibling of the picture, inside the hero div.
                builder.AddMarkupContent(10, "\r\n        <div class=\"overlay\"></div>");
                builder.CloseElement();
            }

            builder.OpenComponent<_Breadcrumbs>(11);
            builder.AddComponentParameter(12, "PageUrl", PageUrl);
            builder.CloseComponent();

            // The title block appears if either header text is non-empty, even when there is no
            // hero image.
            if (!string.IsNullOrEmpty(info?.HeaderText1) || !string.IsNullOrEmpty(info?.HeaderText2))
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "grid-container");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "page-title");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "grid-x");

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "cell small-12 large-9");
                builder.OpenElement(21, "h1");
                builder.OpenElement(22, "em");
                // Only the first header text sits inside the em; the space and the second text
                // follow it within the h1.
                builder.AddContent(23, info?.HeaderText1);
                builder.CloseElement();
                builder.AddContent(24, " ");
                builder.AddContent(25, info?.HeaderText2);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(info?.MainText))
                {
                    // MainText is inserted as raw HTML after the h1, in the same cell.
                    builder.AddContent(26, new MarkupString(info.MainText));
                }
                builder.CloseElement();

                builder.AddMarkupContent(27, "\r\n                ");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "cell show-for-large large-3");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "icon-container");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "icon");
                builder.OpenElement(34, "img");
                // info cannot be null here, because the block's condition only passes when a
                // header text is non-empty.
                builder.AddAttribute(35, "src", info!.LogoImageUrl);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Widgets come last so that they follow the hero and title markup.
            builder.OpenComponent<_RenderWidgets>(36);
            builder.AddComponentParameter(37, "PageUrl", PageUrl);
            builder.CloseComponent();
        }
    }
}
