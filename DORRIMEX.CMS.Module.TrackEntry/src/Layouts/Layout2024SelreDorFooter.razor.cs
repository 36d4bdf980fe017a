using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Module.TrackEntry.Layouts;

public class Layout2024SelreDorFooter : ComponentBase
{
    [Inject] private IWebsiteService WebsiteService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "copyright-logo");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid-container");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "grid-x align-middle");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "cell small-8");
        builder.AddMarkupContent(9, "\r\n                    © SelreDor ");
        // Read from the local clock on each render, so the year follows the machine's time zone.
        builder.AddContent(10, DateTime.Now.Year);
        builder.CloseElement();

        builder.AddMarkupContent(11, "\r\n                ");
        // The whole static block is a single markup frame, so its inner elements need no sequence
        // numbers of their own.
        builder.AddMarkupContent(12, "<div class=\"cell small-4 text-right\"><a href=\"/\"><img src=\"https://images.example/images/manual/logo-white_196x41.png\" alt=\"www.venue.example\" width=\"100\" height=\"21\"></a></div>");

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
