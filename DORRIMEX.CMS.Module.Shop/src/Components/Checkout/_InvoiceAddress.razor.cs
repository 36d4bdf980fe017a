/*
 * Shows the invoice address either as a postcode lookup or as a formatted read-only block with a
 * Change button, and the private _change flag switches between the two views. The lookup appears
 * when there is no address yet or after Change is clicked, and it receives the current address. A
 * chosen address leaves change mode and is passed to the parent through AddressChanged. This
 * component never writes InvoiceAddress itself, so a new address appears only once the parent
 * updates the cascaded checkout.
 */
using DORRIMEX.CMS.Common.DTOs;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public class _InvoiceAddress : ComponentBase
{
    /// <summary>
    /// Set by the Change link and cleared by Cancel or by choosing an address; it is never reset
    /// from outside.
    /// </summary>
    private bool _change = false;

    [CascadingParameter(Name = "CheckoutInfo")] public CheckoutDTO CheckoutInfo { get; set; } = default!;

    [Parameter] public EventCallback<AddressDTO> AddressChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (CheckoutInfo?.InvoiceAddress == null || _change)
        {
            builder.OpenComponent<_PostcodeLookup>(0);
            builder.AddComponentParameter(1, "Address", CheckoutInfo!.InvoiceAddress);
            builder.AddComponentParameter(2, "AddressChanged", EventCallback.Factory.Create<AddressDTO>(this, OnAddressSelected));
            builder.CloseComponent();
            if (_change)
            {
                // Cancel is offered only in change mode, where an existing address can be shown
                // again; with no address there is nothing to return to.
                builder.OpenElement(3, "a");
                builder.AddAttribute(4, "class", "button secondary icon-left");
                // The event callback re-renders this component after the lambda runs, so clearing
                // the flag switches straight back to the read-only view.
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _change = false));
                builder.AddMarkupContent(6, "<i class=\"fas fa-caret-left\"></i>");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "text");
                builder.AddContent(9, L["Cancel"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "grid-x");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "cell small-12 medium-9");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "form-group");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "looked-up-address");
            // Wrapping the formatter output in MarkupString renders it as raw HTML, so its line
            // breaks appear as markup rather than escaped text.
            builder.AddContent(18, new MarkupString(AddressFormatter.ToHtmlNewLineFormattedString(CheckoutInfo.InvoiceAddress)));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "cell small-12 medium-3 text-right");
            builder.OpenElement(21, "a");
            builder.AddAttribute(22, "class", "button secondary icon-left");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _change = true));
            builder.AddMarkupContent(24, "<i class=\"fas fa-address-card icon\"></i>");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "text");
            builder.AddContent(27, L["Change"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    private async Task OnAddressSelected(AddressDTO? address)
    {
        // Change mode is cleared before the parent is notified, so the next render shows the
        // read-only block with whatever address the parent has set.
        _change = false;
        await AddressChanged.InvokeAsync(address);
    }

    [Inject] private IStringLocalizer<_InvoiceAddress> L { get; set; } = default!;
}
