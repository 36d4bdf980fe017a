/*
 * Shows a minus button, the current quantity and a plus button for a product variant, writing the
 * chosen quantity straight into Variant.QuantityRequired. Both buttons go through the InputValue
 * setter. It parses the value, may raise Minimum from a BuyByNumberOfTest additional-info entry
 * and checks the range. On success it updates the variant, notifies the basket service when the
 * variant has SKUs, and raises OnValueChanged. CanIncrease decides whether the plus button looks
 * enabled.
 */
using System;
using System.Linq;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Components.Shared;

public class _QuantitySelect : ComponentBase
{
    [Inject]
    private IWebBasketService BasketService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Variant == null) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "quantity-select");

        // This uses Minimum as it stands; a BuyByNumberOfTest minimum is applied only inside the
        // setter, so it counts here only after a change has been attempted.
        if (Variant.QuantityRequired <= Minimum)
        {
            builder.AddMarkupContent(2, "<a class=\"button sub disabled\" title=\"Down\" disabled=\"true\"><i class=\"fas fa-minus\"></i></a>");
        }
        else
        {
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "class", "button sub");
            builder.AddAttribute(5, "title", "Down");
            builder.AddAttribute(6, "disabled", Disabled);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // The disabled attribute does not stop clicks on an anchor, so the handler checks
                // Disabled itself.
                if (Disabled) return;
                InputValue = (Variant.QuantityRequired - 1).ToString();
            }));
            builder.AddMarkupContent(8, "<i class=\"fas fa-minus\"></i>");
            builder.CloseElement();
        }

        builder.OpenElement(9, "span");
        builder.AddContent(10, InputValue);
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenElement(12, "a");
        builder.AddAttribute(13, "class", "button add " + (!CanIncrease ? "disabled" : ""));
        builder.AddAttribute(14, "title", CanIncrease ? "Up" : "Reached max amount");
        builder.AddAttribute(15, "disabled", !CanIncrease);
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            // The handler checks only Disabled; values past the stock or purchase cap are turned
            // away by the setter's range check.
            if (Disabled) return;
            InputValue = (Variant.QuantityRequired + 1).ToString();
        }));
        builder.AddMarkupContent(17, "<i class=\"fas fa-plus\"></i>");
        builder.CloseElement();

        builder.CloseElement();
    }

    private string InputValue
    {
        get
        {
            return Variant.QuantityRequired.ToString();
        }
        set
        {
            int requestedQuantity;
            if (!int.TryParse(value, out requestedQuantity)) return;

            var buyByNumberOfTestInfo = Variant?.AdditionalInfoEx?.FirstOrDefault(a => a.Type == eAdditionalInfoType.BuyByNumberOfTest); //Need to be added manually for now to override products minimum useage amount
            if (buyByNumberOfTestInfo != null && int.TryParse(buyByNumberOfTestInfo.Value, out var addInfoMinAmount))
            {
                //if typed variant is a sub item; min amount will be the result of quantity required * add info min amount
                if (Variant is BasketItemDTO basketItem)
                {
                    if (basketItem.ParentId != null && Basket != null)
                    {
                        var parent = Basket.ItemGroups.SelectMany(a => a.Items).FirstOrDefault(a => a.Id == basketItem.ParentId);
                        if (parent != null)
                        {
                            // Example: an info value of 5 with a parent quantity of 3 gives a
                            // minimum of 15.
                            addInfoMinAmount = parent.QuantityRequired * addInfoMinAmount;
                        }
                    }
                }

                // Overwrites Minimum, including a value passed in by the parent.
                Minimum = addInfoMinAmount;
            }

            // A missing stock or purchase cap counts as 99, so with both null a request for 99 is
            // accepted and 100 rejected. A request equal to the current quantity is ignored, so no
            // notification fires when nothing changes.
            if (requestedQuantity != Variant.QuantityRequired
                && requestedQuantity >= Minimum
                && requestedQuantity <= (Variant.RemainingStock ?? 99)
                && requestedQuantity <= (Variant.MaxPurchaseAmount ?? 99)
            )
            {
                // The variant is the parent's object, changed in place, so the parent sees the new
                // quantity before the callback runs.
                Variant.QuantityRequired = requestedQuantity;

                // Only do this if in a mini basket. Not on the product pages
                if (Variant.Skus?.Count > 0)
                {
                    BasketService.NotifyQuantityChanged();
                }

                OnValueChanged.InvokeAsync(Variant);
            }
        }
    }

    private bool CanIncrease
    {
        get 
        {
            if (Disabled) return false;

            // A null MaxPurchaseAmount makes the lifted comparison false, so only stock, or 99
            // without a stock value, limits the plus button; at quantity 99 with no stock value it
            // is disabled.
            if (Variant.QuantityRequired < (Variant.RemainingStock ?? 99) && !(Variant.QuantityRequired >= Variant.MaxPurchaseAmount))
            {
                return true;
            }
            return false;
        }
    }

    [Parameter, EditorRequired] public ProductVariantDTO Variant { get; set; }
    [Parameter] public int Minimum { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public EventCallback<ProductVariantDTO> OnValueChanged { get; set; }
    [Parameter] public BasketDTO Basket { get; set; }

}
