/*
 * Renders the credit or debit card option in the payment method list. A clickable header reports
 * "CreditCard" through OnSelected, and when Selected is true the card form component appears below
 * it. Selected and OnSelected are inherited, not declared here.
 */
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public class _Method_CreditCard : PaymentMethodBase
{
    /// <summary>
    /// The localizer is typed on _PaymentMethods, so these texts come from that component's
    /// resources.
    /// </summary>
    [Inject] IStringLocalizer<_PaymentMethods> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The active class and the chevron direction below both follow Selected, so the header
        // reflects the current choice.
        builder.AddAttribute(1, "class", "payment-option  " + (Selected ? "active" : ""));
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "title");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChange));
        builder.AddMarkupContent(5,
            "<div class=\"icon\"><img src=\"https://images.shopfront.example/logos/payment-icons/mastercard.svg\">"
            + "<img src=\"https://images.shopfront.example/logos/payment-icons/visa.svg\"></div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "title");
        builder.OpenElement(8, "h3");
        builder.AddContent(9, L["Credit / Debit Card"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "expanded");
        builder.OpenElement(12, "i");
        builder.AddAttribute(13, "class", "fas " + (Selected ? "fa-chevron-down" : "fa-chevron-right"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        if (Selected)
        {
            // The card form exists only while this option is selected; choosing another method
            // removes it along with any state it held.
            builder.OpenComponent<_CreditCardForm_WorldPay>(14);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private async Task OnChange()
    {
        // Only reports the choice; whether Selected changes depends on whoever handles OnSelected.
        await OnSelected.InvokeAsync("CreditCard");
    }
}
