/*
 * Renders the shop checkout page and drives it to a placed order. It reads an orderid from the
 * query string, loads the checkout from ICheckoutService, and renders the basket summary beside
 * the checkout steps. The loaded CheckoutDTO is handed down as a cascading value to the child
 * components. Discount codes, delivery changes and amount-refresh events all reload the checkout
 * through Reload, which also moves the event subscription to the new instance. The component swaps
 * the top bar basket icon while it is alive and puts the default icon back in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Checkout;
using DORRIMEX.CMS.Module.Shop.Components.Checkout;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;

namespace DORRIMEX.CMS.Module.Shop.Widgets.Checkout
{
    /// <summary>
    /// Checkout widget component whose layout is built by hand in BuildRenderTree rather than from
    /// Razor markup.
    /// </summary>
    public class _Checkout : ComponentBase, IDisposable
    {
        [Inject] private IStringLocalizer<_Checkout> L { get; set; }
        [Inject] private TopBarIconService TopBarIconService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private ICheckoutService CheckoutService { get; set; }
        [Inject] private IPaymentService PaymentService { get; set; }

        [Parameter] public CheckoutInfo Widget { get; set; }

        /// <summary>
        /// Starts true so the first render, before the awaited load finishes, shows the spinner
        /// instead of the error panel.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Stays null when the query has no valid orderid or the service returns nothing; the
        /// render code treats null as the error case.
        /// </summary>
        private CheckoutDTO _checkout;
        /// <summary>
        /// Set for the whole ConfirmOrder round trip; it both greys the button and stops
        /// OnClickPlaceOrder from running twice.
        /// </summary>
        private bool _confirmingOrder;

        /// <summary>
        /// Gates the payment section on delivery. Example: a basket with no postage items and
        /// electronic items not being posted returns true at once. A basket with postage items
        /// returns true only after Basket.DeliveryOption has been filled by a reload following a
        /// delivery selection.
        /// </summary>
        private bool CanShowPayment
        {
            get
            {
                // Show if there are no post required items and not posting electonic 
                if (!_checkout.Basket.HasPostageRequiredItems && !_checkout.PostingElectronicItems)
                {
                    return true;
                }

                // Or has selected a post option
                if ((_checkout.Basket.HasPostageRequiredItems || _checkout.PostingElectronicItems) && _checkout.Basket.DeliveryOption != null)
                {
                    return true;
                }

                return false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When the code is not running in the browser (WebAssembly), only a loading
            // placeholder is emitted, so none of the checkout state is touched outside the
            // browser.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                builder.OpenComponent<_Loading>(0);
                builder.CloseComponent();
                builder.AddMarkupContent(1, "<div class=\"loading-progress-text\"></div>");
                return;
            }

            // Each sequence number is tied to its position in this method so the renderer can diff
            // frames between renders; numbers must stay constant per call site and must not be
            // computed.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "grid-container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "grid-x grid-margin-x");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "cell small-12 large-5 large-order-2");
            // A lifted comparison with a null checkout or basket gives false, so the summary
            // column is left empty rather than throwing.
            if (_checkout?.Basket?.TotalItems > 0)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "checkout-basket-container");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "grid-x");

                if (_checkout.PromoCodesApplied?.Count > 0)
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "cell small-12 large-order-2");
                    builder.OpenElement(14, "section");
                    builder.OpenElement(15, "h2");
                    builder.AddMarkupContent(16, "<i class=\"fa fa-gift\"></i>");
                    builder.AddContent(17, L["Promotion Codes Applied"].Value);
                    builder.CloseElement();
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "body");
                    foreach (var promoCode in _checkout.PromoCodesApplied)
                    {
                        builder.OpenElement(21, "h3");
                        builder.AddContent(22, promoCode.Code);
                        builder.CloseElement();
                        // Casting to MarkupString makes the description render as raw HTML instead
                        // of encoded text.
                        builder.AddContent(23, (MarkupString)promoCode.Description);
                        // Puts a rule between codes but not after the final one; with three codes
                        // applied, two hr elements are written.
                        if (!ReferenceEquals(promoCode, _checkout.PromoCodesApplied.Last()))
                        {
                            builder.AddMarkupContent(24, "<hr>");
                        }
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "cell small-12 large-order-3");
                builder.OpenElement(27, "section");
                builder.OpenElement(28, "h2");
                builder.AddMarkupContent(29, "<i class=\"fa fa-money-bill\"></i>");
                builder.AddContent(30, L["Total to Pay"].Value);
                builder.CloseElement();
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "body");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "total-to-pay");
                // Lists each payment already pre-authorised, such as a gift card, before the
                // remaining total.
                foreach (var payment in _checkout.PreAuthedPayments)
                {
                    builder.OpenElement(36, "p");
                    builder.AddAttribute(37, "class", "type");
                    builder.AddContent(38, payment.Type);
                    builder.AddContent(39, ":");
                    builder.CloseElement();
                    builder.OpenElement(41, "p");
                    builder.AddAttribute(42, "class", "amount");
                    builder.AddContent(43, CurrencyFormatter.ToFormattedCurrencyString(payment.Amount, _checkout.Basket.CurrencyCode, 2));
                    builder.CloseElement();
                }
                builder.AddMarkupContent(44, "<p class=\"type total\">Total:</p>");
                builder.OpenElement(45, "p");
                builder.AddAttribute(46, "class", "amount total");
                // The bold total is AmountOutstanding, not the basket total, so it excludes the
                // pre-authorised amounts listed above.
                builder.AddContent(47, CurrencyFormatter.ToFormattedCurrencyString(_checkout.AmountOutstanding, _checkout.Basket.CurrencyCode, 2));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "cell small-12 large-order-1");
                builder.OpenComponent<_Basket>(51);
                builder.AddComponentParameter(52, "IsCheckout", true);
                builder.AddComponentParameter(53, "BasketDTO", _checkout.Basket);
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "cell small-12 large-7 large-order-1");
            // Order matters: loading is checked first, so a null checkout during the load shows
            // the spinner and not the error text.
            if (_loading)
            {
                builder.OpenComponent<_Loading>(57);
                builder.CloseComponent();
            }
            else if (_checkout?.Basket.TotalItems > 0)
            {
                // The steps are built as a fragment so they can be wrapped in a CascadingValue;
                // the fragment runs during each render and reads _checkout as it is at that
                // moment.
                RenderFragment checkoutContent = childBuilder =>
                {
                    childBuilder.OpenComponent<_DiscountCodes>(62);
                    childBuilder.AddComponentParameter(63, "OnDiscountCodeApplied", EventCallback.Factory.Create(this, OnDiscountCodeApplied));
                    childBuilder.CloseComponent();

                    childBuilder.OpenComponent<_GiftRecipients>(65);
                    childBuilder.CloseComponent();

                    childBuilder.OpenComponent<_DeliveryMethod>(67);
                    childBuilder.AddComponentParameter(68, "DeliveryOptionSelected", EventCallback.Factory.Create<DeliveryOptionDTO>(this, OnDeliveryOptionSelected));
                    childBuilder.AddComponentParameter(69, "PostingElectronicItems", _checkout.PostingElectronicItems);
                    // Writes the child's toggle straight into the DTO. Because the callback is
                    // created with this component as receiver, this component re-renders
                    // afterwards and CanShowPayment is re-evaluated.
                    childBuilder.AddComponentParameter(70, "PostingElectronicItemsChanged", EventCallback.Factory.Create<bool>(this, value => _checkout.PostingElectronicItems = value));
                    childBuilder.CloseComponent();

                    if (CanShowPayment)
                    {
                        childBuilder.OpenElement(71, "section");
                        childBuilder.OpenElement(72, "h2");
                        childBuilder.AddMarkupContent(73, "<i class=\"fa fa-credit-card\"></i>");
                        childBuilder.AddContent(74, L["Payment"].Value);
                        childBuilder.CloseElement();
                        childBuilder.CloseElement();

                        // A positive outstanding amount needs a payment method. When
                        // pre-authorised payments cover everything, for example 20.00 owed and
                        // 20.00 pre-authorised, the place order button is shown instead.
                        if (_checkout.AmountOutstanding > 0)
                        {
                            childBuilder.OpenComponent<_PaymentMethods>(75);
                            childBuilder.CloseComponent();
                        }
                        else
                        {
                            childBuilder.OpenElement(76, "a");
                            // The disabled class only changes the styling; the real guard against
                            // repeat clicks is the _confirmingOrder check in OnClickPlaceOrder.
                            childBuilder.AddAttribute(77, "class", "button success expanded " + (_confirmingOrder ? "disabled" : ""));
                            childBuilder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickPlaceOrder));
                            childBuilder.AddContent(79, L["Place Order"].Value);
                            childBuilder.CloseElement();
                            childBuilder.OpenComponent<_ValidationSummary>(81);
                            childBuilder.CloseComponent();
                        }

                        childBuilder.OpenComponent<_TermsAndConditions>(82);
                        childBuilder.CloseComponent();
                    }
                };

                // Children that ask for the cascading value named CheckoutInfo all receive this
                // same CheckoutDTO instance; after Reload they get the new instance on the next
                // render.
                builder.OpenComponent<CascadingValue<CheckoutDTO>>(58);
                builder.AddComponentParameter(59, "Name", "CheckoutInfo");
                builder.AddComponentParameter(60, "Value", _checkout);
                builder.AddComponentParameter(61, "ChildContent", checkoutContent);
                builder.CloseComponent();
            }
            else
            {
                // Reached once loading has finished with no checkout or an empty basket, for
                // example a missing or malformed orderid.
                builder.AddMarkupContent(83, "<p class=\"error\">Unfortunately we encountered an error while trying to load your checkout. Please go back and try again.</p>");
                builder.AddMarkupContent(84, "<a class=\"button\" href=\"javascript:history.go(-1)\"><i class=\"fas fa-caret-left\"></i> <span>Back</span></a>");
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {

            // Replaces the top bar basket icon with the override component for as long as this
            // page is shown; Dispose sets it back to null.
            TopBarIconService.BasketIcon = builder =>
            {
                builder.OpenComponent<_BasketIconOverride>(0);
                builder.CloseComponent();
            };

            // The top bar does not see the new icon until it is told to refresh.
            TopBarIconService.NotifyOnRefresh();
        }

        protected override async Task OnInitializedAsync()
        {
            var uri = NavManager.Uri;
            // The whole query is lower-cased so that keys such as orderId or ORDERID all match
            // "orderid"; Guid.TryParse accepts the lower-cased hex digits.
            var queryStrings = HttpUtility.ParseQueryString(new Uri(uri).Query.ToLower());

            Guid? orderId = null;
            if (Guid.TryParse(queryStrings.Get("orderid"), out Guid tryGetOrderId))
            {
                orderId = tryGetOrderId;
            }

            // Without a parsable id no service call is made and _checkout stays null.
            if (orderId != null)
            {

                _checkout = await CheckoutService.GetCheckout(orderId.Value);

                if (_checkout != null)
                {
                    // The subscription is kept for the life of the component and removed in
                    // Dispose. Reload moves it to each new instance of _checkout.
                    _checkout.OnRefreshAmountOutstanding += OnRefreshAmountOutstanding;
                }
            }

            // Set after the awaits, so the render that follows OnInitializedAsync completing shows
            // either the checkout or the error panel.
            _loading = false;
        }

        /// <summary>
        /// Loads the checkout again; the amount refresh handler moves to the new instance, whose
        /// payment methods raise it.
        /// </summary>
        private async Task Reload()
        {
            // Unsubscribes from the old instance first so the replaced DTO no longer calls back
            // into this component.
            _checkout.OnRefreshAmountOutstanding -= OnRefreshAmountOutstanding;
            _checkout = await CheckoutService.GetCheckout(_checkout.OrderId);
            if (_checkout != null)
            {
                _checkout.OnRefreshAmountOutstanding += OnRefreshAmountOutstanding;
            }
        }

        private async Task OnDiscountCodeApplied()
        {
            await Reload();
        }

        /// <summary>
        /// The selected option itself is not used here; the reload brings back the server's
        /// delivery option and totals.
        /// </summary>
        private async Task OnDeliveryOptionSelected(DeliveryOptionDTO deliveryOption)
        {
            await Reload();
            StateHasChanged();
        }

        public async Task OnClickPlaceOrder()
        {
            // Re-entry guard: a second click while ConfirmOrder is pending returns without calling
            // the service again.
            if (_confirmingOrder)
            {
                return;
            }

            _confirmingOrder = true;

            // On failure the flag is cleared so the user can try again after the toast.
            if (!await CheckoutService.ConfirmOrder(_checkout.OrderId))
            {
                ToastService.ShowToast("Unfortunately an error occured while confirming your order. Please try again or contact us", ToastLevel.Error);
                _confirmingOrder = false;
                return;
            }

            // The orderId travels in the query string; _PaymentSuccess lower-cases the query and
            // reads the same key to load its data.
            NavManager.NavigateTo($"/payment-success?orderId={_checkout.OrderId}");
            _confirmingOrder = false;
        }

        /// <summary>
        /// Uses async void because it must match the EventHandler signature of the DTO event.
        /// StateHasChanged is needed because the event is raised outside Blazor's UI event
        /// pipeline, which would not re-render by itself.
        /// </summary>
        protected async void OnRefreshAmountOutstanding(object sender, EventArgs e)
        {
            await Reload();
            StateHasChanged();
        }

        /// <summary>
        /// Detaches from whichever checkout instance is current at the time, since Reload may have
        /// replaced the one loaded first.
        /// </summary>
        public void Dispose()
        {
            if (_checkout != null)
            {
                _checkout.OnRefreshAmountOutstanding -= OnRefreshAmountOutstanding;
            }

            // Clearing the icon and notifying makes the top bar go back to its default basket
            // icon.
            TopBarIconService.BasketIcon = null;
            TopBarIconService.NotifyOnRefresh();
        }
    }
}
