/*
 * Renders a page whose widgets are shown only to signed-in users. Breadcrumbs are always emitted
 * first. Outside the browser runtime only a loading placeholder follows. Inside the browser an
 * AuthorizeView chooses between a loading component while authorizing, the login component when
 * not authorized, and _RenderWidgets for the page when authorized.
 */
using System.Runtime.InteropServices;

using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Module.Shop.Pages
{
    public class _Basic_Auth : ComponentBase
    {
        [Parameter] public string? PageUrl { get; set; }
        [Inject] private IWebsiteService WebsiteService { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<_Breadcrumbs>(0);
            builder.AddComponentParameter(1, "PageUrl", PageUrl);
            builder.CloseComponent();

            // The "Browser" platform matches only when running in the browser runtime, so when the
            // component renders elsewhere no authentication state is evaluated.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                builder.OpenComponent<_Loading>(2);
                builder.CloseComponent();
                builder.AddMarkupContent(3, "\r\n    <div class=\"loading-progress-text\"></div>");
                // Returning here skips the AuthorizeView, so only the breadcrumbs and the
                // placeholder are rendered.
                return;
            }

            builder.OpenComponent<AuthorizeView>(4);
            builder.AddAttribute(5, "Authorizing", (RenderFragment)(inner =>
            {
                inner.OpenComponent<_Loading>(6);
                inner.CloseComponent();
            }));
            // The authentication state is not used; any unauthorized user gets the same login
            // component.
            builder.AddAttribute(7, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => inner =>
            {
                inner.OpenComponent<_Login>(8);
                inner.CloseComponent();
            }));
            builder.AddAttribute(9, "Authorized", (RenderFragment<AuthenticationState>)(context => inner =>
            {
                // PageUrl is read when the fragment runs, so it reflects the component's current
                // parameter.
                inner.OpenComponent<_RenderWidgets>(10);
                inner.AddComponentParameter(11, "PageUrl", PageUrl);
                inner.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
