using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DORRIMEX.CMS.Shared.UI.Layouts
{
    public class _Footer : ComponentBase
    {
        [Inject]
        IWebsiteService WebsiteService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "footer");

            // A null anywhere in the chain makes the lifted comparison false, so a missing catalog
            // skips the block just as an empty list does.
            if (WebsiteService?.WebPage?.Catalog?.Socials?.Count > 0)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "grid-container full social-bar");
                builder.OpenElement(3, "div");
                // Column count follows the item count: four socials give grid-x small-up-4, one
                // cell per link in a single row.
                builder.AddAttribute(4, "class", $"grid-x small-up-{WebsiteService?.WebPage?.Catalog?.Socials.Count} text-center");
                foreach (var social in WebsiteService?.WebPage?.Catalog?.Socials)
                {
                    builder.OpenElement(5, "div");
                    // A null Classes value leaves just "cell ", since concatenating null adds
                    // nothing to the prefix.
                    builder.AddAttribute(6, "class", "cell " + social.Classes);
                    builder.OpenElement(7, "a");
                    builder.AddAttribute(8, "href", social.Url);
                    builder.AddAttribute(9, "target", "_blank");
                    // noopener stops the opened tab from reaching back to this page through
                    // window.opener.
                    builder.AddAttribute(10, "rel", "noopener");
                    builder.OpenElement(11, "i");
                    builder.AddAttribute(12, "class", social.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "partners");
            // Heading, icons and logo here are fixed markup, written out unchanged on every
            // render.
            builder.AddMarkupContent(15, "<div class=\"widget-header\"><div class=\"grid-container\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-network-wired\"></i></div>\r\n                    <div class=\"cell auto text\"><h2><em>CALRENO Group</em></h2></div>\r\n                    <div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div></div>\r\n        ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "grid-container");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "id", "partners-container");
            builder.AddAttribute(20, "class", "grid-x grid-margin-x small-up-3 medium-up-4 large-up-6 align-center");
            // The container above is already open, so with zero partners it still renders, just
            // without cells.
            if (WebsiteService?.WebPage?.Catalog?.Partners?.Count > 0)
            {
                foreach (var partner in WebsiteService?.WebPage?.Catalog?.Partners)
                {
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "cell");
                    builder.OpenElement(23, "a");
                    builder.AddAttribute(24, "href", partner.Url);
                    // An empty target opens the link in the same tab, like omitting the attribute.
                    builder.AddAttribute(25, "target", partner.NewWindow ? "_blank" : "");
                    builder.OpenElement(26, "img");
                    builder.AddAttribute(27, "src", partner.ImageUrl);
                    builder.AddAttribute(28, "title", partner.Name);
                    builder.AddAttribute(29, "alt", partner.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Unlike the partners block, the whole site-map section is left out when there are no
            // entries.
            if (WebsiteService?.WebPage?.Catalog?.SiteMap?.Count > 0)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "site-map");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "grid-container");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "cell auto text-center");
                builder.OpenElement(36, "ul");
                foreach (var item in WebsiteService?.WebPage?.Catalog?.SiteMap)
                {
                    builder.OpenElement(37, "li");
                    builder.AddAttribute(38, "class", "menu-item");
                    builder.OpenElement(39, "a");
                    builder.AddAttribute(40, "href", item.Url);
                    builder.AddAttribute(41, "target", item.NewWindow ? "_blank" : "");
                    // Item names go through AddContent, so they are HTML-encoded rather than
                    // parsed as markup.
                    builder.AddContent(42, item.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "copyright-logo");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "grid-container");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "grid-x align-middle");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "cell small-8");
            builder.AddMarkupContent(51, "\r\n                    Site &amp; content © Northfield Racing ");
            // The year comes from the local clock of whichever process renders the component, read
            // on each render.
            builder.AddContent(52, DateTime.Now.Year);
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n                ");
            builder.AddMarkupContent(54, "<div class=\"cell small-4 text-right\"><a href=\"/\"><img src=\"https://images.example/images/manual/CALRENO-logo-white_196x41.png\" alt=\"www.northfield.example\" width=\"100\" height=\"21\"></a></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
