/*
 * Renders one recommended product as a collapsible card. The header holds the name, an optional
 * HTML description, the base price and a toggle button. Below it sit an image lightbox and a list
 * of variant rows. The variant list is always rendered, and only a CSS class shows or hides it.
 * The toggle flips isExpanded, and the event re-renders the card, swapping the chevron, the label
 * and the "show" class. Each variant row shows its online price, a gate price when that differs, a
 * quantity selector and an add-to-basket button that passes the variant on to the parent.
 */
namespace DORRIMEX.CMS.Module.Shop.Components;

using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;

using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

public class _RecommendedProduct : ComponentBase
{
	[Parameter]
	public ProductInfoDTO Product { get; set; } = default!;
	[Parameter]
	public EventCallback<ProductVariantDTO> OnClickAddToBasket { get; set; }

	[Inject]
	private IStringLocalizer<_RecommendedProduct> L { get; set; } = default!;

	[Inject]
	private IToastService ToastService { get; set; } = default!;
	[Inject]
	IWebBasketService BasketService { get; set; } = default!;

	/// <summary>
	/// Starts false, so variants begin hidden. Only the toggle changes it, and each card instance
	/// keeps its own value.
	/// </summary>
	private bool isExpanded;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "recommended-product");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "info");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "title");
		builder.AddContent(6, Product.Name);
		builder.CloseElement();
		builder.AddMarkupContent(7, "\r\n        ");
		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "details");
		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "desc");
		// The description is emitted as raw markup through MarkupString, so it is not encoded. A
		// null or empty description leaves the "desc" div empty.
		if (!string.IsNullOrEmpty(Product.Description))
		{
			builder.AddContent(12, new MarkupString(Product.Description));
		}
		builder.CloseElement();
		builder.AddMarkupContent(13, "\r\n            ");
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "grid-x");
		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "cell large-auto small-12");
		builder.OpenElement(18, "div");
		builder.AddAttribute(19, "class", "price");
		builder.OpenComponent<_BaseProductPrice>(20);
		builder.AddComponentParameter(21, "Product", Product);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(22, "\r\n                ");
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "class", "cell large-shrink small-12");
		builder.OpenElement(25, "a");
		builder.AddAttribute(26, "class", "button");
		// An event callback created with this component as receiver makes Blazor re-render the
		// card after the click, which applies the new isExpanded.
		builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
		{
			isExpanded = !isExpanded;
		}));
		// Each branch uses its own sequence numbers (28–30 and 31–33), so the diff treats the two
		// states as different content.
		if (isExpanded)
		{
			builder.AddMarkupContent(28, "<i class=\"fas fa-chevron-up\"></i>\r\n                            ");
			builder.OpenElement(29, "span");
			builder.AddContent(30, L["Hide Options"].Value);
			builder.CloseElement();
		}
		else
		{
			builder.AddMarkupContent(31, "<i class=\"fas fa-chevron-down\"></i>\r\n                            ");
			builder.OpenElement(32, "span");
			builder.AddContent(33, L["View Options"].Value);
			builder.CloseElement();
		}
		// Closes, in order, the link, its cell, the grid, the details block and the info block.
		// The outer "recommended-product" div stays open until the end.
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.AddMarkupContent(34, "\r\n\r\n    ");
		builder.OpenElement(35, "div");
		builder.AddAttribute(36, "class", "image-container");
		builder.OpenComponent<_LightBox>(37);
		builder.AddComponentParameter(38, "Pictures", Product.Pictures);
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(39, "\r\n\r\n    ");
		builder.OpenElement(40, "div");
		// While collapsed, the class is "variant-container " with a trailing space. Expanding
		// appends "show".
		builder.AddAttribute(41, "class", "variant-container " + (isExpanded ? "show" : ""));
		builder.OpenElement(42, "div");
		builder.AddAttribute(43, "class", "expanded");
		// Variants must not be null, or this loop throws during rendering.
		foreach (ProductVariantDTO variant in Product.Variants)
		{
			// Every row reuses the same sequence numbers and sets no key, so rows are matched by
			// position when the list changes.
			builder.OpenElement(44, "div");
			builder.AddAttribute(45, "class", "standard-product-view");

			builder.OpenElement(46, "div");
			builder.AddAttribute(47, "class", "variant-name");
			builder.OpenElement(48, "h3");
			builder.AddContent(49, variant.Name);
			builder.CloseElement();
			builder.CloseElement();

			builder.AddMarkupContent(50, "\r\n                    ");
			builder.OpenElement(51, "div");
			// This uses lifted nullable equality. For example, 12.50 and 12.50 give "one-price",
			// and two nulls also count as equal. 12.50 against null differs, so the gate block
			// appears showing N/A.
			builder.AddAttribute(52, "class", "price-container " + (variant.GatePriceIncVat == variant.UnitPriceIncVat ? "one-price" : ""));
			builder.OpenElement(53, "div");
			builder.AddAttribute(54, "class", "container");
			builder.OpenElement(55, "div");
			// Only a stock of exactly 0 marks the price sold out. A null stock compares unequal to
			// 0.
			builder.AddAttribute(56, "class", "web-price " + (variant.RemainingStock == 0 ? "sold-out" : ""));
			builder.OpenElement(57, "span");
			builder.AddAttribute(58, "class", "label");
			builder.AddContent(59, L["Online"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(60, "\r\n                                ");
			builder.OpenComponent<_VariantPrice>(61);
			builder.AddComponentParameter(62, "Variant", variant);
			builder.AddComponentParameter(63, "ShowQuantitySubTotal", false);
			builder.AddComponentParameter(64, "UseWordFree", true);
			builder.CloseComponent();
			builder.CloseElement();
			// The gate block appears only when the two prices differ. Within it, a missing gate
			// price shows N/A, and otherwise CurrencyFormatter formats it with the variant's
			// currency code.
			if (variant.GatePriceIncVat != variant.UnitPriceIncVat)
			{
				builder.AddMarkupContent(65, "<div class=\"divider\"></div>\r\n                                ");
				builder.OpenElement(66, "div");
				builder.AddAttribute(67, "class", "gate-price");
				builder.OpenElement(68, "span");
				builder.AddAttribute(69, "class", "label");
				builder.AddContent(70, L["Gate"].Value);
				builder.CloseElement();
				if (!variant.GatePriceIncVat.HasValue)
				{
					builder.AddMarkupContent(71, "<span>N/A</span>");
				}
				else
				{
					builder.OpenElement(72, "span");
					builder.AddContent(73, CurrencyFormatter.ToFormattedCurrencyString(variant.GatePriceIncVat.Value, variant.CurrencyCode, 2));
					builder.CloseElement();
				}
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();

			builder.AddMarkupContent(74, "\r\n                    ");
			builder.OpenElement(75, "div");
			builder.AddAttribute(76, "class", "quantity-container");
			builder.OpenComponent<_QuantitySelect>(77);
			builder.AddComponentParameter(78, "Variant", variant);
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(79, "\r\n                    ");
			builder.OpenElement(80, "div");
			builder.AddAttribute(81, "class", "button-container");
			builder.OpenComponent<_AddToBasketButton>(82);
			builder.AddComponentParameter(83, "Variant", variant);
			// The button is rendered whatever the stock. A click passes the variant on to the
			// parent's OnClickAddToBasket.
			builder.AddComponentParameter(84, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
		}
		// Closes the "expanded" div, then the variant container, and finally the outer card div.
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}
}
