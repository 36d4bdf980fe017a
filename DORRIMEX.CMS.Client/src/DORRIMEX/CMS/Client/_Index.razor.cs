/*
 * Renders the current page's component. The page template name in the shared
 * WebsiteService.WebPage is turned into a type by WebsiteService.GetPageType, and that type is
 * rendered with PageUrl passed through. Nothing is rendered when there is no template or no type
 * is found.
 */
using System;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace DORRIMEX.CMS.Client
{
                    
    public partial class _Index : ComponentBase
    {

        #region MetaFields
        [Parameter]
        public string PageUrl { get; set; }
        
        [Inject] private IWebsiteService WebsiteService { get; set; } = default!;
        [Inject] private ILogger<_Index> Logger { get; set; } = default!;
		[Inject] private NavigationManager NavManager { get; set; } = default!;

        #endregion

        private RenderFragment RenderPage() => builder =>
        {
            if (string.IsNullOrEmpty(WebsiteService?.WebPage?.Page?.Template) == false)
            {
                var template = WebsiteService?.WebPage.Page.Template;
                var pageType = WebsiteService.GetPageType(template);
                if (pageType != null)
                {
                    // Sequence numbers 0 and 1 stay fixed so the renderer can diff this output
                    // across renders.
                    builder.OpenComponent(0, pageType);
                    builder.AddAttribute(1, "PageUrl", PageUrl);
                    builder.CloseComponent();
                }
            }
        };

    }
}
