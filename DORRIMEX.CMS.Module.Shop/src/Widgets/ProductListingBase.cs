/*
 * Base for a product listing widget. It reads a PromoCode query parameter and fills live prices
 * and stock into the widget's product variants through the product service. It also renders each
 * product with a component chosen from the widget's View name, and adds variants to the basket
 * with a toast showing the outcome. Prices load once per Widget instance, tracked by its
 * RefreshedPrices flag, and again on each basket update not marked as coming from initialization.
 * Handlers attached in OnInitialized are detached in Dispose.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Runtime.InteropServices;
using System.Web;
using System.Collections.Specialized;

namespace DORRIMEX.CMS.Module.Shop.Widgets
{
    public class ProductListingBase : ComponentBase, IDisposable
    {
        [Inject] public IWebBasketService BasketService { get; set; }
        [Inject] public IProductService ProductService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IStringLocalizer<_ProductListing> L { get; set; }
        [Inject] public NavigationManager NavManager { get; set; }
        [Parameter] public ProductListing Widget { get; set; }
        /// <summary>
        /// Promo code from the query string, null when the parameter is absent; it goes with both
        /// the price lookup and every add-to-basket call.
        /// </summary>
        private string _promoCode = "";

        protected override void OnInitialized()
        {
            Uri myUri = new Uri(NavManager.Uri);
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(myUri.Query);
            _promoCode = queryParameters["PromoCode"];

            BasketService.OnBasketUpdated += OnBasketUpdated;
            BasketService.OnBasketQuantityChanged += OnBasketQuantityChanged;
        }

        protected async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
        {
            // Updates flagged as coming from initialization skip the price reload but still
            // re-render.
            if (!fromInitialized)
            {
                await RefreshPrices();
            }
            StateHasChanged();
        }

        protected void OnBasketQuantityChanged(object sender, EventArgs e)
        {
        }

        protected override async Task OnParametersSetAsync()
        {
            // The flag lives on the Widget object, not on this component, so a new component given
            // the same Widget instance does not load again. It is set before the await, so a
            // second parameter pass during the fetch does not start another load.
            if (Widget != null && !Widget.RefreshedPrices)
            {
                Widget.RefreshedPrices = true;

                System.Console.WriteLine("Refresh Prices - OnParametersSetAsync");
                await RefreshPrices();

            }
        }

        protected async Task RefreshPrices()
        {
            // Prices load only when running in the browser; elsewhere this returns at once and
            // leaves PriceLoading untouched.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                // Re-renders before the fetch so the current state shows while prices load.
                await InvokeAsync(StateHasChanged);

                // Collects the ItemId of every variant across all base products into one request.
                var variantIds = Widget.BaseProducts.SelectMany(bp => bp.Variants).Select(v => v.ItemId).ToList();
                if (variantIds.Count > 0)
                {
                    var prices = await ProductService.GetProductData(variantIds, _promoCode);
                    if (prices != null)
                    {
                        foreach (var product in prices)
                        {
                            foreach (var item in Widget.BaseProducts)
                            {
                                // Each returned entry is copied to every variant with a matching
                                // ItemId in any base product, so one ItemId appearing under two
                                // products updates both. QuantityRequired is reset to 1 on each.
                                foreach (var variant in item.Variants.Where(a => a.ItemId == product.ItemId))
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
                }

                // PriceLoading is cleared for all variants even when there were no ids or the
                // service returned null, so no variant stays in the loading state.
                foreach (var item in Widget.BaseProducts)
                {
                    item.Variants.ForEach(a =>
                    {
                        a.PriceLoading = false;
                    });
                }
            }
        }

        /// <summary>
        /// The component type is built from View with "Shop." removed, e.g. "Shop.Grid" becomes
        /// "DORRIMEX.CMS.Module.Shop.Components.Grid". Type.GetType without an assembly name only
        /// searches the calling assembly and the core library, and an unresolved type renders
        /// nothing.
        /// </summary>
        protected RenderFragment RenderProduct(ProductInfoDTO product) => builder =>
        {
            var componentName = Widget.View.Replace("Shop.", "");
            var componentType = Type.GetType("DORRIMEX.CMS.Module.Shop.Components." + componentName);

            if (componentType != null)
            {
                builder.OpenComponent(0, componentType);
                builder.AddAttribute(1, "Product", product);
                builder.AddAttribute(2, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                builder.CloseComponent();
            }
        };

        public virtual async Task OnClickAddToBasket(ProductVariantDTO productVariant)
        {
            // Ignored while an add is in progress, when the quantity is zero or when no price has
            // loaded yet.
            if (productVariant.Adding || productVariant.QuantityRequired == 0 || productVariant.UnitPriceIncVat == null)
            {
                return;
            }

            // Unknown stock counts as 99, e.g. quantity 5 with stock 3 returns, and quantity 100
            // with no stock figure also returns.
            if (productVariant.QuantityRequired > (productVariant.RemainingStock ?? 99))
            {
                return;
            }

            // Adding is set before the await, so repeat clicks are dropped until the service
            // responds and it is cleared below.
            productVariant.Adding = true;

            var response = await BasketService.AddProductVariant(productVariant, _promoCode);
            if (response.Result == Common.Enumerations.eAddBasketResult.Ok)
            {
                ToastService.ShowToast(L["Product Added To Basket"], Common.Enumerations.ToastLevel.Success, 1);
            }
            else
            {
                // The result value is passed as the format argument of the localized error text.
                ToastService.ShowToast(L["Error Adding To Basket", response.Result], Common.Enumerations.ToastLevel.Error, 2);
            }

            productVariant.Adding = false;
        }

        public void Dispose()
        {
            BasketService.OnBasketUpdated -= OnBasketUpdated;
            BasketService.OnBasketQuantityChanged -= OnBasketQuantityChanged;
        }
    }
}
