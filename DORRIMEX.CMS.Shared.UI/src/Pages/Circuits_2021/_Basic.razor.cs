/*
 * Renders a basic content page: an optional hero image, breadcrumbs, an optional title block, then
 * the page's widgets. OnParametersSet, which runs before each render, picks the first
 * BasicPageInfo from the widget list held by the website service and keeps it in _basicPageInfo;
 * the hero and title draw from that object, and its ShouldRender flag is turned off on the shared
 * instance. With no such widget, only breadcrumbs and widgets appear.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using Microsoft.AspNetCore.Components.Authorization;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Pages.Circuits_2021
{
    public class _Basic : ComponentBase
    {
        [Inject]
        IWebsiteService WebsiteService { get; set; }

        [Parameter] public string PageUrl { get; set; }

        /// <summary>
        /// Null until a BasicPageInfo widget is found; it is not reset when a later parameter pass
        /// finds no widgets, so the previous one stays.
        /// </summary>
        BasicPageInfo _basicPageInfo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The hero needs a desktop image URL; a mobile URL alone shows nothing.
            if (!string.IsNullOrEmpty(_basicPageInfo?.HeroImageUrl))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "hero-image with-bottom-border");
                builder.OpenElement(2, "picture");
                // A source with a 40em max-width media query lets narrow screens load the mobile
                // image while the img stays the fallback.
                if (!string.IsNullOrEmpty(_basicPageInfo.HeroMobileImageUrl))
                {
                    builder.OpenElement(3, "source");
                    builder.AddAttribute(4, "media", "(max-width: 40em)");
                    builder.AddAttribute(5, "srcset", _basicPageInfo.HeroMobileImageUrl);
                    builder.CloseElement();
                }
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "src", _basicPageInfo.HeroImageUrl);
                // Header texts Summer and Series give the alt Summer Series; null texts
                // concatenate as empty, leaving a single space.
                builder.AddAttribute(8, "alt", _basicPageInfo.HeaderText1 + " " + _basicPageInfo.HeaderText2);
                builder.AddAttribute(9, "title", _basicPageInfo.HeaderText1 + " " + _basicPageInfo.HeaderText2);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n            <div class=\"overlay\"></div>");
                builder.CloseElement();
            }

            builder.OpenComponent<_Breadcrumbs>(11);
            builder.AddComponentParameter(12, "PageUrl", PageUrl);
            builder.CloseComponent();

            // Either header text is enough; passing the check also proves _basicPageInfo is
            // non-null, which the later direct LogoImageUrl read relies on.
            if (!string.IsNullOrEmpty(_basicPageInfo?.HeaderText1) || !string.IsNullOrEmpty(_basicPageInfo?.HeaderText2))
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
                builder.AddContent(23, _basicPageInfo?.HeaderText1);
                builder.CloseElement();
                builder.AddContent(24, " ");
                builder.AddContent(25, _basicPageInfo?.HeaderText2);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(_basicPageInfo?.MainText))
                {
                    // MainText is inserted as raw HTML, not encoded, and sits after the h1 inside
                    // the same cell.
                    builder.AddContent(26, new MarkupString(_basicPageInfo.MainText));
                }
                builder.CloseElement();
                builder.AddMarkupContent(27, "\r\n                    ");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "cell show-for-large large-3");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "icon-container");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "icon");
                builder.OpenElement(34, "img");
                builder.AddAttribute(35, "src", _basicPageInfo.LogoImageUrl);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Widgets render after the title whether or not a BasicPageInfo was found.
            builder.OpenComponent<_RenderWidgets>(36);
            builder.AddComponentParameter(37, "PageUrl", PageUrl);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            if (WebsiteService?.WebPage?.Page?.Widgets == null)
                return;

            if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
            {
                // OfType filters by runtime type, so only the first BasicPageInfo counts and any
                // others are ignored.
                this._basicPageInfo = WebsiteService?.WebPage.Page.Widgets.OfType<BasicPageInfo>().FirstOrDefault();
                
                // The flag is set on the object inside the service's list, so any other reader of
                // that list sees ShouldRender false; this page draws the hero and title itself.
                if (this._basicPageInfo != null) 
                    this._basicPageInfo.ShouldRender = false;
            }
        }
    }
}
