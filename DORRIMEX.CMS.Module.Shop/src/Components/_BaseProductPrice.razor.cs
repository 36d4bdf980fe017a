/*
 * Renders a product's price summary from its variants inside a span. It shows a spinner while any
 * variant's price is still loading, and a warning icon when a loaded variant has no price.
 * Otherwise it shows the lowest positive price, with optional "From", RRP and reduction text. Each
 * frame call carries a fixed sequence number that Blazor's diffing uses to match frames between
 * renders.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Linq;

namespace DORRIMEX.CMS.Module.Shop.Components;

public class _BaseProductPrice: ComponentBase {
    public _BaseProductPrice() {
    }

    [Inject]
    private IStringLocalizer<_BaseProductPrice> L { get; set; } = default!;
    [Inject]
    private IToastService ToastService { get; set; } = default!;
    [Inject]
    private IWebBasketService BasketService { get; set; } = default!;
    [Parameter]
    public ProductInfoDTO Product { get; set; } = default!;
    [Parameter]
    public string? CurrenyCode { get; set; }
    [Parameter]
    public int DecimalPoints { get; set; } = 2;
    [Parameter]
    public bool ShowPriceReductionDesc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "span");
        // Loading takes priority over errors: one pending variant shows the spinner even if
        // another variant has already failed to get a price.
        if (Product.Variants.Any(a => a.PriceLoading)) {
            builder.AddMarkupContent(1, "<i class=\"fas fa-spinner fa-spin\"></i>");
        }
        else if (Product.Variants.Any(a => !a.PriceLoading && !a.UnitPriceIncVat.HasValue)) {
            // Reached only when no variant is loading and at least one variant has no price.
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "title", (string)L["Error Loading Price"]);
            builder.AddMarkupContent(4, "<i class=\"fal fa-triangle-exclamation\"></i>");
            builder.CloseElement();
        }
        else {
            // Null and zero prices are excluded, so prices 0, 5 and 8 give 5. If no price is
            // positive, Min over the empty nullable sequence yields null and no price is shown;
            // with no variants at all only the empty span renders.
            var minPrice = Product.Variants.Where(a => a.UnitPriceIncVat > 0).Min(a => a.UnitPriceIncVat);
            var maxPrice = Product.Variants.Max(v => v.UnitPriceIncVat);
            var maxOrigPrice = Product.Variants.Max(a => a.OrigUnitPriceIncVat);

            // A null on either side makes this false. With prices 5 and 8 the output reads "From"
            // then 5; with a single distinct price only that price appears.
            if (minPrice < maxPrice) {
                builder.OpenElement(5, "span");
                builder.AddContent(6, (string)L["From"]);
                builder.CloseElement();
            }

            if (minPrice.HasValue) {
                // Takes the description of the first variant whose original price equals the
                // highest original price.
                var reductionDesc = Product.Variants.FirstOrDefault(a => a.OrigUnitPriceIncVat == maxOrigPrice)?.PriceReductionDesc;

                builder.OpenElement(7, "b");
                builder.AddContent(8, CurrencyFormatter.ToFormattedCurrencyString(minPrice, Product.CurrencyCode, DecimalPoints));
                builder.CloseElement();

                // The RRP is compared with the highest current price, not the shown minimum:
                // original 10 with current prices 5 and 8 renders "(RRP 10)", while an original
                // maximum of 8 adds nothing.
                if (maxOrigPrice.HasValue && maxOrigPrice != maxPrice) {
                    builder.OpenElement(9, "span");
                    builder.AddAttribute(10, "class", "discount");
                    builder.AddContent(11, "(");
                    builder.AddContent(12, (string)L["RRP"]);
                    builder.AddContent(13, " ");
                    builder.AddContent(14, CurrencyFormatter.ToFormattedCurrencyString(maxOrigPrice, Product.CurrencyCode, DecimalPoints));
                    builder.AddContent(15, ")");
                    builder.CloseElement();
                }

                if (ShowPriceReductionDesc && !string.IsNullOrEmpty(reductionDesc)) {
                    builder.OpenElement(16, "span");
                    builder.AddAttribute(17, "class", "reduction-text");
                    builder.AddContent(18, reductionDesc);
                    builder.CloseElement();
                }
            }
        }
        builder.CloseElement();
    }
}
