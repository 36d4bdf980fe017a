/*
 * Renders a product detail view with a picture gallery, price, attribute selector buttons,
 * description and an add-to-basket button, and tracks which variant the shopper has picked. The
 * first time parameters arrive, it refreshes variant prices from the product service, but only in
 * the browser runtime, and then collects the distinct Attribute1 and Attribute2 values. Clicking
 * an attribute value narrows the other attribute's buttons to matching variants and, once both
 * values are known, picks the matching variant. Basket updates trigger another price refresh and
 * re-render until Dispose unsubscribes.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using System.Runtime.InteropServices;
using System.Web;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Components;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Module.Shop.Widgets;

public class _ProductInfo : ComponentBase, IDisposable
{
    /// <summary>
    /// The chosen Attribute1 and Attribute2 values; each stays null until a button is clicked and
    /// is compared against variant attributes to find the selected variant.
    /// </summary>
    private string _attribute1;
    private string _attribute2;

    /// <summary>
    /// The distinct non-empty attribute values across all variants, built in OnParametersSetAsync
    /// and shown as plain name buttons until a choice on the other attribute narrows them.
    /// </summary>
    private List<string> _attributes1Names = new();
    private List<string> _attributes2Names = new();
    /// <summary>
    /// Variants filtered by the other attribute's choice: _attributes1s holds those matching
    /// _attribute2 and _attributes2s those matching _attribute1. Once a list is non-empty,
    /// per-variant buttons replace the name buttons for that attribute.
    /// </summary>
    private List<ProductVariantDTO> _attributes1s = new();
    private List<ProductVariantDTO> _attributes2s = new();

    /// <summary>
    /// While this is null, the base product price is shown instead of a variant price.
    /// </summary>
    private ProductVariantDTO _selectedVariant;
    private PictureDTO _selectedImage;
    /// <summary>
    /// Set from the PromoCode query parameter on init, and null when that parameter is absent. It
    /// is passed to both the price lookup and the basket add.
    /// </summary>
    private string _promoCode = "";
    

    [Parameter]
    public ProductInfo Widget { get; set; }

    [Inject]
    private IStringLocalizer<_ProductInfo> L { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private IProductService ProductService { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IWebBasketService BasketService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "grid-container product-wrapper");

        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "product-images");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "sticky");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "focus-image");
        // _selectedImage comes from FirstOrDefault, so a product with no pictures gets an empty
        // focus box.
        if (_selectedImage != null)
        {
            __builder.OpenElement(8, "img");
            __builder.AddAttribute(9, "src", _selectedImage.Url);
            __builder.AddAttribute(10, "alt", Widget.Product.Name);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.OpenElement(12, "div");
        __builder.AddAttribute(13, "class", "list");
        foreach (var image in Widget.Product.Pictures)
        {
            __builder.OpenElement(14, "a");
            // A thumbnail click only swaps the focus image; the EventCallback re-renders the
            // component afterwards.
            __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _selectedImage = image; }));
            __builder.OpenElement(16, "img");
            __builder.AddAttribute(17, "src", image.Url);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "product-info");
        __builder.OpenElement(21, "p");
        __builder.AddAttribute(22, "class", "product-name");
        __builder.AddContent(23, Widget.Product.Name);
        __builder.CloseElement();

        __builder.OpenElement(25, "p");
        __builder.AddAttribute(26, "class", "product-price");
        if (_selectedVariant == null)
        {
            __builder.OpenComponent<_BaseProductPrice>(27);
            __builder.AddComponentParameter(28, "Product", Widget.Product);
            __builder.AddComponentParameter(29, "DecimalPoints", 0);
            __builder.AddComponentParameter(30, "ShowPriceReductionDesc", false);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<_VariantPrice>(31);
            __builder.AddComponentParameter(32, "Variant", _selectedVariant);
            __builder.AddComponentParameter(33, "DecimalPoints", 0);
            __builder.CloseComponent();
        }
        __builder.CloseElement();

        if (!string.IsNullOrEmpty(_selectedVariant?.PriceReductionDesc))
        {
            __builder.OpenElement(34, "p");
            __builder.AddAttribute(35, "class", "product-price-reduction");
            __builder.AddContent(36, _selectedVariant.PriceReductionDesc);
            __builder.CloseElement();
        }

        // When Attribute2 is named "Size", its group renders above the Attribute1 group; otherwise
        // it renders below it, in the block further down.
        if (Widget.Product.Attribute2 == "Size")
        {
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "product-attribute-size");
            // Shows per-variant buttons once an Attribute1 choice has filtered the variants, and
            // otherwise the distinct Attribute2 values.
            if (_attributes2s.Count > 0)
            {
                RenderVariantButtons(__builder, 39, _attributes2s, "button ", true);
            }
            else
            {
                RenderAttributeButtons(__builder, 43, _attributes2Names, _attribute2, OnClickAttribute2);
            }
            __builder.CloseElement();
        }

        if (_attributes1Names.Count > 0)
        {
            __builder.OpenElement(47, "div");
            __builder.AddAttribute(48, "class", "product-attribute");
            if (_attributes1s.Count > 0)
            {
                RenderVariantButtons(__builder, 49, _attributes1s, "button 1 ", false);
            }
            else
            {
                RenderAttributeButtons(__builder, 53, _attributes1Names, _attribute1, OnClickAttribute1);
            }
            __builder.CloseElement();
        }

        if (Widget.Product.Attribute2 != "Size")
        {
            __builder.OpenElement(57, "div");
            __builder.AddAttribute(58, "class", "product-attribute");
            if (_attributes2s.Count > 0)
            {
                RenderVariantButtons(__builder, 59, _attributes2s, "button 1 ", true);
            }
            else
            {
                RenderAttributeButtons(__builder, 63, _attributes2Names, _attribute2, OnClickAttribute2);
            }
            __builder.CloseElement();
        }

        __builder.OpenElement(67, "p");
        __builder.AddAttribute(68, "class", "product-description");
        // The cast makes the description render as HTML markup instead of escaped text.
        __builder.AddContent(69, (MarkupString)Widget.Product.Description);
        __builder.CloseElement();

        __builder.OpenElement(71, "div");
        __builder.AddAttribute(72, "class", "product-basket-controls");
        __builder.OpenElement(73, "div");
        __builder.AddAttribute(74, "class", "product-basket-button");
        __builder.OpenElement(75, "div");
        __builder.AddAttribute(76, "class", "button-container");
        __builder.OpenComponent<_AddToBasketButton>(77);
        __builder.AddComponentParameter(78, "Variant", _selectedVariant);
        // The selected variant may still be null here, and the button calls OnClickAddToBasket.
        __builder.AddComponentParameter(79, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Emits one anchor per variant, reusing the same four sequence numbers on each pass. The class
    /// gets "selected" only for the exact picked instance (reference comparison) and "sold-out"
    /// when stock is zero or less. Missing stock counts as 99, so it is not sold out. Example:
    /// "button ", selected, stock 0 gives "button selected sold-out". The label is Attribute2 when
    /// showAttribute2 is set, otherwise Attribute1.
    /// </summary>
    private void RenderVariantButtons(RenderTreeBuilder builder, int sequence, List<ProductVariantDTO> variants, string buttonClass, bool showAttribute2)
    {
        foreach (var variant in variants)
        {
            builder.OpenElement(sequence, "a");
            builder.AddAttribute(sequence + 1, "class", buttonClass + (ReferenceEquals(_selectedVariant, variant) ? "selected" : "") + " " + (variant.RemainingStock.GetValueOrDefault(99) <= 0 ? "sold-out" : ""));
            builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickSelectVariant(variant)));
            builder.AddContent(sequence + 3, showAttribute2 ? variant.Attribute2 : variant.Attribute1);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Emits one anchor per name and marks it selected when it equals the current choice; a click
    /// hands the name to OnClickAttribute1 or OnClickAttribute2.
    /// </summary>
    private void RenderAttributeButtons(RenderTreeBuilder builder, int sequence, List<string> names, string selected, Action<string> onClick)
    {
        foreach (var name in names)
        {
            builder.OpenElement(sequence, "a");
            builder.AddAttribute(sequence + 1, "class", "button " + (selected == name ? "selected" : ""));
            builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onClick(name)));
            builder.AddContent(sequence + 3, name);
            builder.CloseElement();
        }
    }
    
    protected override void OnInitialized()
    {
        var uri = new Uri(NavManager.Uri);
        var queryParams = HttpUtility.ParseQueryString(uri.Query);
        _promoCode = queryParams["PromoCode"];
        // The subscription made here is removed in Dispose.
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    protected override async Task OnParametersSetAsync()
    {
        // RefreshedPrices is stored on the widget object, so the refresh and attribute setup run
        // once per widget even when parameters are set again.
        if (Widget != null && !Widget.RefreshedPrices)
        {
            Widget.RefreshedPrices = true;
            await RefreshPrices();
            // A single variant is selected at once. Otherwise, variants with neither attribute get
            // their Name as Attribute1, so they still appear as Attribute1 buttons.
            if (Widget.Product.Variants.Count == 1)
            {
                _selectedVariant = Widget.Product.Variants.First();
            }
            else
            {
                foreach (var variant in Widget.Product.Variants)
                {
                    if (string.IsNullOrEmpty(variant.Attribute1) && string.IsNullOrEmpty(variant.Attribute2))
                    {
                        variant.Attribute1 = variant.Name;
                    }
                    
                }
            }

            // Example: variants (Red,S), (Red,M) and (Blue,S) give [Red, Blue] and [S, M].
            _attributes1Names = Widget.Product.Variants.Where(a => !string.IsNullOrEmpty(a.Attribute1)).Select(a => a.Attribute1).Distinct().ToList();
            _attributes2Names = Widget.Product.Variants.Where(a => !string.IsNullOrEmpty(a.Attribute2)).Select(a => a.Attribute2).Distinct().ToList();

            _selectedImage = Widget.Product.Pictures.FirstOrDefault();
        }
    }

    /// <summary>
    /// On other platforms this does nothing, and variants keep their prices and PriceLoading flags.
    /// In the browser, it fetches data for every variant ItemId and copies price, stock and SKU
    /// fields onto each variant with a matching ItemId, resetting QuantityRequired to 1.
    /// </summary>
    protected async Task RefreshPrices()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
        {
            //gather variants
            var items = Widget.Product.Variants.Select(v => v.ItemId).ToList();
            if (items.Count > 0)
            {
                // A null result leaves all variant fields unchanged.
                var productData = await ProductService.GetProductData(items, _promoCode);

                if (productData != null)
                {
                    foreach (var product in productData)
                    {
                        foreach (ProductVariantDTO variant in Widget.Product.Variants.Where(a => a.ItemId == product.ItemId))
                        {
                            variant.UnitPriceIncVat = product.UnitPriceIncVAT;
                            variant.OrigUnitPriceIncVat = product.OrigPriceIncVAT;
                            variant.PriceReductionDesc = product.PriceReductionDesc;
                            variant.GatePriceIncVat = product.GatePriceIncVat;
                            variant.QuantityRequired = 1;
                            variant.RemainingStock = product.StockRemaining;
                            variant.Skus = product.Skus;
                            variant.SkuName = product.SkuName;
                            variant.SkuShowBreakpoint = product.SkuShowBreakpoint;
                        }
                    }
                }
            }
        
            // PriceLoading is cleared for all variants even when there were no items or no data
            // came back.
            Widget.Product.Variants.ForEach(a => a.PriceLoading = false);
        }
    }

    /// <summary>
    /// Example: choosing Red when sizes [S, M] exist fills _attributes2s with the Red variants, so
    /// the size group switches to variant buttons. A variant is picked only if a size was already
    /// chosen. With no Attribute2 values, the first Red variant is picked directly.
    /// </summary>
    private void OnClickAttribute1(string attribute1)
    {
        _attribute1 = attribute1;
        if (_attributes2Names.Count > 0)
        {
            _attributes2s = Widget.Product.Variants.Where(a => a.Attribute1 == _attribute1).ToList();
        }
        
        
        if (_attributes2Names.Count == 0)
        {
            _selectedVariant = Widget.Product.Variants.FirstOrDefault(a => a.Attribute1 == _attribute1);
        }
        else
        {
            if (!string.IsNullOrEmpty(_attribute2))
            {
                _selectedVariant = Widget.Product.Variants.FirstOrDefault(a => a.Attribute1 == _attribute1 && a.Attribute2 == _attribute2);
            }
        }
    }

    /// <summary>
    /// Mirrors OnClickAttribute1. It narrows the Attribute1 buttons to variants with this
    /// Attribute2 and picks a variant only when an Attribute1 value is already chosen.
    /// </summary>
    private void OnClickAttribute2(string attribute2)
    {
        _attribute2 = attribute2;

        if (_attributes1Names.Count > 0)
        {
            _attributes1s = Widget.Product.Variants.Where(a => a.Attribute2 == _attribute2).ToList();
        }
        
        if (!string.IsNullOrEmpty(_attribute1))
        {
            _selectedVariant = Widget.Product.Variants.FirstOrDefault(a => a.Attribute1 == _attribute1 && a.Attribute2 == _attribute2);
            
            Console.WriteLine("Variant: " + _selectedVariant?.Name);
        }
    }

    /// <summary>
    /// Copies the variant's attributes into the current choices so that the name-button
    /// highlighting matches the pick.
    /// </summary>
    private void OnClickSelectVariant(ProductVariantDTO variant)
    {
        _selectedVariant = variant;
        _attribute1 = variant.Attribute1;
        _attribute2 = variant.Attribute2;
    }
    
    /// <summary>
    /// Returns without adding while an add for this variant is running, before its price has
    /// loaded, or when the required quantity exceeds stock, with missing stock treated as 99.
    /// Example: QuantityRequired 1 and RemainingStock 0 returns. Adding is set around the await so
    /// repeat clicks are ignored.
    /// </summary>
    private async Task OnClickAddToBasket()
    {
        if (_selectedVariant.Adding)
        {
            return;
        }
        
        if (!_selectedVariant.UnitPriceIncVat.HasValue)
        {
            return;
        }
        
        if (_selectedVariant.QuantityRequired > _selectedVariant.RemainingStock.GetValueOrDefault(99))
        {
            return;
        }
        
        _selectedVariant.Adding = true;
        
        var addResult =  await BasketService.AddProductVariant(_selectedVariant, _promoCode);
        // On success the basket side menu opens. Otherwise a localized error toast is shown,
        // formatted with the result value.
        if (addResult.Result == eAddBasketResult.Success)
        {
            BasketService.NotifySideMenuOpen(true);
        }
        else
        {
            ToastService.ShowToast(L["Error Adding To Basket", addResult.Result], level: ToastLevel.Error);
        }
        
        _selectedVariant.Adding = false;
    }
    
    /// <summary>
    /// Events raised from initialization are ignored. Other events re-fetch prices and re-render
    /// through InvokeAsync, since the event can fire outside the renderer's context.
    /// </summary>
    private async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        if (!fromInitialized)
        {
            await RefreshPrices();

            await InvokeAsync(StateHasChanged);
        }
    }
    
    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
