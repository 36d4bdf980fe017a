/*
 * Builds a breadcrumb trail from the current browser address. On each parameter set,
 * OnParametersSet rebuilds the link list, starting with Home and adding one link per path segment.
 * The render step then turns that list into nested wrapper divs around a nav and ul, ordered by
 * OrderIndex.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Shared;

public class _Breadcrumbs : ComponentBase
{
    [Parameter] public string PageUrl { get; set; }
    [Parameter] public List<string> Overrides { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    private List<BreadcrumbLink> _links { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "breadcrumbs-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-container");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-x");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "cell small-12 large-8");
        builder.OpenElement(8, "nav");
        builder.AddAttribute(9, "aria-label", "You are here:");
        builder.AddAttribute(10, "role", "navigation");
        builder.OpenElement(11, "ul");
        builder.AddAttribute(12, "class", "breadcrumbs");

        // The active link is the current page, so it is shown as plain text; every other entry
        // becomes an anchor.
        foreach (var link in _links.OrderBy(l => l.OrderIndex))
        {
            if (link.IsActive)
            {
                builder.OpenElement(13, "li");
                builder.AddContent(14, link.Title);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "li");
                builder.OpenElement(16, "a");
                builder.AddAttribute(17, "href", link.Address);
                builder.AddContent(18, link.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // ul, nav and the four wrapping divs
        for (var depth = 0; depth < 6; depth++)
            builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        _links = new List<BreadcrumbLink>();

        // GetLeftPart(Path) drops any query or fragment before the base URI is removed, leaving a
        // path such as "about-us/team".
        var uri = new Uri(NavigationManager.Uri);
        var relativePath = uri.GetLeftPart(UriPartial.Path).Replace(NavigationManager.BaseUri, "");

        _links.Add(new BreadcrumbLink
        {
            Address = "/",
            IsActive = NavigationManager.Uri == NavigationManager.BaseUri,
            OrderIndex = 1,
            Title = "Home"
        });

        // Empty segments, such as those from doubled slashes, are skipped and do not advance the
        // index.
        var parts = relativePath.Split('/');
        var i = 1;
        foreach (var slug in parts)
        {
            if (slug == "")
                continue;
            i++;

            // Each address extends the previous link's address, so for "about-us/team" the links
            // are "/", then "/about-us", then "/about-us/team" with OrderIndex 1, 2 and 3.
            var parent = _links.Last();
            var address = parent.Address;
            if (parent.Address.EndsWith("/"))
                address += slug;
            else
                address = address + "/" + slug;

            // Overrides are matched by segment position: the first segment (i = 2) takes
            // Overrides[0] and the second takes Overrides[1]. Without an override, hyphens become
            // spaces, as in "about us".
            var title = slug.Replace("-", " ");
            if (Overrides?.Count > i - 2 && i>= 0)
                title = Overrides[i - 2];

            _links.Add(new BreadcrumbLink
            {
                Address = address,
                IsActive = slug == parts.Last(),
                OrderIndex = i,
                Title = title
            });
        }

        base.OnParametersSet();
    }

    public class BreadcrumbLink
    {
        public int OrderIndex { get; set; }
        public string Address { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
    }
}
