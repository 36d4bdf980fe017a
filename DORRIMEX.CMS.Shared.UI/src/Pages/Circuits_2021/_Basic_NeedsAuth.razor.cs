/*
 * Renders the same hero, breadcrumb and title layout as the open basic page, but shows the page's
 * widgets only to an authorized user. Hero and title come from the first BasicPageInfo widget
 * picked in OnParametersSet and render for everyone, signed in or not. An AuthorizeView then shows
 * a loading indicator while the state resolves, a login component when not authorized, and the
 * widgets once authorized.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Pages.Circuits_2021
{
    public class _Basic_NeedsAuth : ComponentBase
    {
        [Inject]
        IWebsiteService WebsiteService { get; set; }

        [Inject]
        ICatalogService CatalogService { get; set; }

        [Inject]
        IWebBasketService BasketService { get; set; }

        [Parameter] public string PageUrl { get; set; }

        /// <summary>
        /// Set only in OnParametersSet; an empty or missing widget list leaves the earlier value
        /// untouched.
        /// </summary>
        BasicPageInfo _basicPageInfo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // No desktop hero URL means no hero at all, even when a mobile URL exists.
            if (!string.IsNullOrEmpty(_basicPageInfo?.HeroImageUrl))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "hero-image with-bottom-border");
                builder.OpenElement(2, "picture");
                if (!string.IsNullOrEmpty(_basicPageInfo.HeroMobileImageUrl))
                {
                    builder.OpenElement(3, "source");
                    builder.AddAttribute(4, "media", "(max-width: 40em)");
                    builder.AddAttribute(5, "srcset", _basicPageInfo.HeroMobileImageUrl);
                    builder.CloseElement();
                }
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "src", _basicPageInfo.HeroImageUrl);
                // Null header texts turn into empty strings here, so two nulls give an alt of one
                // space.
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

            // Passing this check implies _basicPageInfo is non-null, which the unguarded
            // LogoImageUrl read below depends on.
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
                    // Raw HTML from MainText is emitted without encoding.
                    builder.AddContent(26, new MarkupString(_basicPageInfo.MainText));
                }
                builder.CloseElement();
                builder.AddMarkupContent(27, "\r\n                    ");
                builder.OpenElement(28, "div");
                // This logo cell uses show-for-medium, so it appears from medium widths up rather
                // than only on large screens.
                builder.AddAttribute(29, "class", "cell show-for-medium large-3");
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

            // Only the widgets sit behind the authorization check; the hero and title above are
            // already in the tree for anonymous visitors.
            builder.OpenComponent<AuthorizeView>(36);
            // Shown while the authentication state is still being determined.
            builder.AddAttribute(37, "Authorizing", (RenderFragment)(authorizingBuilder =>
            {
                authorizingBuilder.OpenComponent<_Loading>(38);
                authorizingBuilder.CloseComponent();
            }));
            // The AuthenticationState context is not used; every unauthorized visitor gets the
            // same login component.
            builder.AddAttribute(39, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.OpenComponent<_Login>(40);
                notAuthorizedBuilder.CloseComponent();
            }));
            // Widgets receive PageUrl exactly as on the open page, but only after authorization
            // succeeds.
            builder.AddAttribute(41, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<_RenderWidgets>(42);
                authorizedBuilder.AddComponentParameter(43, "PageUrl", PageUrl);
                authorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // The null-conditional chain guards a null service, page or list; short-circuiting
            // means Count is read only on a list already known to be non-null.
            if (WebsiteService?.WebPage?.Page?.Widgets == null || WebsiteService.WebPage.Page.Widgets.Count == 0)
                return;
            
            // OfType picks the first widget whose runtime type is BasicPageInfo, or null if there
            // is none.
            this._basicPageInfo = WebsiteService?.WebPage.Page.Widgets.OfType<BasicPageInfo>().FirstOrDefault();
            
            // ShouldRender is cleared on the shared widget instance in the service's list, so
            // other readers of that list see it turned off.
            if (this._basicPageInfo != null) 
                this._basicPageInfo.ShouldRender = false;
        }
    }
}
