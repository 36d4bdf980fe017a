/*
 * Shows a variant's price: a spinner while it loads and a warning icon when no price is available.
 * Otherwise it shows the unit price, or the price times quantity when ShowQuantitySubTotal is set
 * and the quantity is non-zero. When the shown price differs from an original price, an RRP figure
 * follows it. OnParametersSet prepares both prices and applies DiscountPercent on top of the
 * variant's unit price. The render reads only those fields plus the variant's loading flag,
 * currency and quantity.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.DTOs.Basket;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;

namespace DORRIMEX.CMS.Shared.UI.Components.Shared;

public class _VariantPrice : ComponentBase
{
    [Inject] private IStringLocalizer<_VariantPrice> L { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }

    [Parameter] public ProductVariantDTO Variant { get; set; }
    [Parameter] public decimal? DiscountPercent { get; set; }
    [Parameter] public bool ShowQuantitySubTotal { get; set; }
    [Parameter] public int DecimalPoints { get; set; } = 2;
    [Parameter] public bool ShowRRP { get; set; } = true;
    [Parameter] public bool UseWordFree { get; set; }
    /// <summary>
    /// Set only in OnParametersSet, so a price written into the same Variant object shows only
    /// after parameters are set again.
    /// </summary>
    decimal? origUnitPriceIncVat;
    decimal? unitPriceIncVat;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Variant.PriceLoading)
        {
            builder.AddMarkupContent(0, "<i class=\"fas fa-spinner fa-spin\"></i>");
            return;
        }

        // Covers a finished load that left no unit price.
        if (!Variant.PriceLoading && !unitPriceIncVat.HasValue)
        {
            builder.OpenElement(1, "span");
            builder.AddAttribute(2, "title", L["Error Loading Price"].Value);
            builder.AddMarkupContent(3, "<i class=\"fal fa-triangle-exclamation\"></i>");
            builder.CloseElement();
            return;
        }

        if (!unitPriceIncVat.HasValue) return;

        if (!ShowQuantitySubTotal || Variant.QuantityRequired == 0)
        {
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "price");
            // Zero shows the localised word only when UseWordFree is set; otherwise zero is
            // formatted as a currency amount.
            if (unitPriceIncVat == 0 && UseWordFree)
            {
                builder.OpenElement(6, "b");
                builder.AddContent(7, L["Free"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(8, "b");
                builder.AddContent(9, CurrencyFormatter.ToFormattedCurrencyString(unitPriceIncVat, Variant.CurrencyCode, DecimalPoints));
                builder.CloseElement();
            }

            if (ShowRRP && origUnitPriceIncVat.HasValue && origUnitPriceIncVat != unitPriceIncVat)
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "discount");
                builder.AddAttribute(12, "title", Variant.PriceReductionDesc);
                builder.AddContent(13, " (");
                builder.AddContent(14, L["RRP"].Value);
                builder.AddContent(15, " ");
                builder.AddContent(16, CurrencyFormatter.ToFormattedCurrencyString(origUnitPriceIncVat, Variant.CurrencyCode, DecimalPoints));
                builder.AddContent(17, ")");
                builder.CloseElement();
            }
            builder.CloseElement();
            return;
        }

        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", "price");
        if (unitPriceIncVat == 0 && UseWordFree)
        {
            builder.OpenElement(20, "b");
            builder.AddContent(21, L["Free"].Value);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(22, "b");
            // Example: a unit price of 10.20 with quantity 3 is formatted as 30.60.
            builder.AddContent(23, CurrencyFormatter.ToFormattedCurrencyString(unitPriceIncVat * Variant.QuantityRequired, Variant.CurrencyCode, DecimalPoints));
            builder.CloseElement();
        }

        // The RRP stays a per-unit amount here and is not multiplied by the quantity.
        if (ShowRRP && origUnitPriceIncVat.HasValue && origUnitPriceIncVat != unitPriceIncVat)
        {
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "discount");
            builder.AddAttribute(26, "title", Variant.PriceReductionDesc);
            builder.AddContent(27, " (");
            builder.AddContent(28, L["RRP"].Value);
            builder.AddContent(29, " ");
            builder.AddContent(30, CurrencyFormatter.ToFormattedCurrencyString(origUnitPriceIncVat, Variant.CurrencyCode, DecimalPoints));
            builder.AddContent(31, ")");
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        origUnitPriceIncVat = Variant.OrigUnitPriceIncVat;
        unitPriceIncVat = Variant.UnitPriceIncVat;

        //If a discount %, then we need to apply that directly
        if (unitPriceIncVat.HasValue)
        {
            if (DiscountPercent.HasValue)
            {
                // The discount is taken off the variant's current unit price, which then becomes
                // the RRP in place of the variant's own original price.
                origUnitPriceIncVat = unitPriceIncVat;
                // Example: 12.00 with 15% gives 10.20. Decimal rounding defaults to half-to-even,
                // so 13.50 with 25% (10.125) becomes 10.12. Rounding is to two places whatever
                // DecimalPoints is set to, because DecimalPoints only reaches the formatter.
                unitPriceIncVat = Math.Round(unitPriceIncVat.Value * (100 - DiscountPercent.Value) / 100, 2);
            }
        }
    }
}
