/*
 * Wraps every routed page in the site frame: the Circuit_2021 component first, then the page body
 * inside a main element with id main, followed by the footer, a toast host, a modal flagged as
 * global, and two named section outlets. Render order here fixes DOM order, so anything a page
 * pushes into those sections lands after the footer.
 */
using Microsoft.AspNetCore.Components;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.HeaderBars;
using DORRIMEX.Blazor.Shared.UI.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;

namespace DORRIMEX.CMS.Shared.UI.Layouts
{
    public class Circuits_2021 : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literal per call site so the renderer can match nodes between
            // renders; new nodes need fresh numbers rather than a renumbering of these.
            builder.OpenComponent<Circuit_2021>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n");
            builder.OpenElement(2, "main");
            builder.AddAttribute(3, "id", "main");
            builder.AddContent(4, Body);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n\r\n");
            builder.OpenComponent<_Footer>(6);
            builder.CloseComponent();
            builder.AddMarkupContent(7, "\r\n\r\n");
            builder.OpenComponent<_Toast>(8);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\r\n");
            builder.OpenComponent<_Modal>(10);
            builder.AddComponentParameter(11, "IsGlobal", true);
            builder.CloseComponent();
            builder.AddMarkupContent(12, "\r\n");
            builder.OpenComponent<SectionOutlet>(13);
            builder.AddComponentParameter(14, "SectionName", "modal-section");
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\r\n");
            builder.OpenComponent<SectionOutlet>(16);
            builder.AddComponentParameter(17, "SectionName", "light-box-container");
            builder.CloseComponent();
        }
    }
}
