/*
 * Renders a product's full listing as sibling elements with no wrapping element. First comes a
 * title block with the name, optional extra info, an HTML description and, when enabled, a picture
 * lightbox. Then each variant adds a name and stock block, prices, a quantity area, an add button
 * and possibly a long description. Two per-variant flags drive the layout: showPrice (price
 * loading or a unit price present) and soldOut (stock exactly zero). Quantity changes re-render
 * this view. Adding to the basket goes to the parent through OnClickAddToBasket, and HideAddButton
 * suppresses the button.
 */
namespace DORRIMEX.CMS.Module.Shop.Components;

using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;

using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
	
public class _StandardView : ComponentBase
{
	[Parameter]
	public ProductInfoDTO Product { get; set; } = default!;
	[Parameter]
	public EventCallback<ProductVariantDTO> OnClickAddToBasket { get; set; }
	[Parameter]
	public bool HideAddButton { get; set; }

	[Inject]
	private IStringLocalizer<_StandardView> L { get; set; } = default!;

	[Inject]
	private IToastService ToastService { get; set; } = default!;
	[Inject]
	IWebBasketService BasketService { get; set; } = default!;

	/// <summary>
	/// Writes the quantity straight onto the variant object, so anything holding the same instance
	/// sees it. `Skus?.Count &gt; 0` is false for a null list as well as an empty one.
	/// </summary>
	private void OnVariantQuantityChanged(ProductVariantDTO variant, int value)
	{
		variant.QuantityRequired = value;

		if (variant.Skus?.Count > 0)
		{
			// Only notify SKU if there are options
			BasketService.NotifyQuantityChanged();
		}
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "title");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "text");
		builder.OpenElement(4, "h2");
		builder.AddContent(5, Product.Name);
		builder.CloseElement();
		if (!string.IsNullOrEmpty(Product.AdditionalInfo))
		{
			builder.OpenElement(6, "h4");
			builder.AddContent(7, Product.AdditionalInfo);
			builder.CloseElement();
		}
		if (!string.IsNullOrEmpty(Product.Description))
		{
			builder.OpenElement(8, "h5");
			builder.AddContent(9, new MarkupString(Product.Description));
			builder.CloseElement();
		}
		builder.CloseElement();
		// The lightbox needs both UseImage and at least one picture. A null Pictures list makes
		// the lifted comparison false.
		if (Product.UseImage && Product.Pictures?.Count > 0)
		{
			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "img");
			builder.OpenComponent<_LightBox>(12);
			builder.AddComponentParameter(13, "Pictures", Product.Pictures);
			builder.CloseComponent();
			builder.CloseElement();
		}
		builder.CloseElement();

		// Each variant emits several siblings with the same sequence numbers and no key, so
		// variants are matched by position.
		foreach (ProductVariantDTO variant in Product.Variants)
		{
			// For example, PriceLoading true with no unit price still shows the price area.
			// PriceLoading false with no unit price hides prices, the quantity selector and the
			// add button.
			bool showPrice = variant.PriceLoading || variant.UnitPriceIncVat.HasValue;
			// A null stock is not sold out. Only an exact 0 is.
			bool soldOut = variant.RemainingStock == 0;

			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "variant-name");
			builder.OpenElement(16, "h3");
			builder.AddContent(17, variant.Name);
			builder.CloseElement();
			// Extra info under 50 characters goes under the name. At 50 or more it is rendered
			// below the button instead. Both paths emit it as raw markup.
			if (!string.IsNullOrEmpty(variant.AdditionalInfo) && variant.AdditionalInfo.Length < 50)
			{
				builder.OpenElement(18, "h4");
				builder.AddContent(19, new MarkupString(variant.AdditionalInfo));
				builder.CloseElement();
			}
			// The note needs 0 < stock < SkuShowBreakpoint, and a null stock makes both
			// comparisons false. For example, stock 3, breakpoint 5 and SkuName "bottle" give
			// "Only 3 bottle(s) left". An empty SkuName gives "Only 3  left".
			if (variant.RemainingStock > 0 && variant.RemainingStock < variant.SkuShowBreakpoint)
			{
				builder.OpenElement(20, "p");
				builder.AddAttribute(21, "class", "sold-out");
				builder.AddContent(22, "Only ");
				builder.AddContent(23, variant.RemainingStock);
				builder.AddContent(24, " ");
				builder.AddContent(25, string.IsNullOrEmpty(variant.SkuName) ? " left" : variant.SkuName + "(s) left");
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(26, "div");
			// The class is set even when showPrice is false, in which case the container stays
			// empty.
			builder.AddAttribute(27, "class", "price-container " + (variant.GatePriceIncVat == variant.UnitPriceIncVat ? "one-price" : ""));
			if (showPrice)
			{
				builder.OpenElement(28, "div");
				builder.AddAttribute(29, "class", "container");
				builder.OpenElement(30, "div");
				builder.AddAttribute(31, "class", "web-price " + (soldOut ? "sold-out" : ""));
				builder.OpenElement(32, "span");
				builder.AddAttribute(33, "class", "label");
				builder.AddContent(34, L["Online"].Value);
				builder.CloseElement();
				builder.AddMarkupContent(35, "\r\n                ");
				builder.OpenComponent<_VariantPrice>(36);
				builder.AddComponentParameter(37, "Variant", variant);
				builder.AddComponentParameter(38, "ShowQuantitySubTotal", false);
				builder.AddComponentParameter(39, "UseWordFree", true);
				builder.CloseComponent();
				builder.CloseElement();
				if (variant.GatePriceIncVat != variant.UnitPriceIncVat)
				{
					builder.AddMarkupContent(40, "<div class=\"divider\"></div>\r\n                ");
					builder.OpenElement(41, "div");
					builder.AddAttribute(42, "class", "gate-price");
					builder.OpenElement(43, "span");
					builder.AddAttribute(44, "class", "label");
					builder.AddContent(45, L["Gate"].Value);
					builder.CloseElement();
					if (!variant.GatePriceIncVat.HasValue)
					{
						builder.AddMarkupContent(46, "<span>N/A</span>");
					}
					else
					{
						builder.OpenElement(47, "span");
						builder.AddContent(48, CurrencyFormatter.ToFormattedCurrencyString(variant.GatePriceIncVat.Value, variant.CurrencyCode, 2));
						builder.CloseElement();
					}
					builder.CloseElement();
				}
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(49, "div");
			// "no-add" is applied when the button is hidden by the parameter or the variant is
			// sold out.
			builder.AddAttribute(50, "class", "quantity-container " + (HideAddButton || soldOut ? "no-add" : ""));
			if (showPrice)
			{
				if (soldOut)
				{
					builder.AddMarkupContent(51, "<p class=\"sold-out\">Sold out</p>");
				}
				else
				{
					builder.OpenComponent<_QuantitySelect>(52);
					builder.AddComponentParameter(53, "Variant", variant);
					// The callback ignores the variant it receives and only re-renders this view,
					// so price and subtotal children pick up the new quantity.
					builder.AddComponentParameter(54, "OnValueChanged", EventCallback.Factory.Create<ProductVariantDTO>(this, StateHasChanged));
					builder.CloseComponent();
				}
			}
			builder.CloseElement();

			// A null stock counts as 1, so an unknown stock still gets a button. A negative stock
			// hides the button while soldOut stays false and the quantity selector still shows.
			if (!HideAddButton && (variant.RemainingStock ?? 1) > 0 && showPrice)
			{
				builder.OpenElement(55, "div");
				builder.AddAttribute(56, "class", "button-container");
				builder.OpenComponent<_AddToBasketButton>(57);
				builder.AddComponentParameter(58, "Variant", variant);
				builder.AddComponentParameter(59, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
				builder.AddComponentParameter(60, "ShowRRP", false);
				builder.CloseComponent();
				builder.CloseElement();
			}

			if (!string.IsNullOrEmpty(variant.AdditionalInfo) && variant.AdditionalInfo.Length >= 50)
			{
				builder.OpenElement(61, "div");
				builder.AddAttribute(62, "class", "variant-desc");
				builder.AddContent(63, new MarkupString(variant.AdditionalInfo));
				builder.CloseElement();
			}

			// The separator follows every variant, including the last.
			builder.AddMarkupContent(64, "<div class=\"line-seperator\"></div>");
		}
	}
}
