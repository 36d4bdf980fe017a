/*
 * Renders the account-credit payment option. A header reports "Credits" through OnSelected, and
 * once the option is selected it shows a message about available credit and a Use Credit button.
 * The message compares TotalCreditAvailable with the amount due now. That amount is the earliest
 * unpaid installment when installments exist, and AmountOutstanding otherwise. OnClickUseCredit
 * asks the payment service to apply credit, then confirms the order and navigates away, reports an
 * error, or records the new outstanding amount on the shared checkout object and notifies
 * listeners.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public class _Method_Credits : PaymentMethodBase
{
    /// <summary>
    /// True while OnClickUseCredit runs; it blocks repeat clicks and swaps the button label.
    /// </summary>
    private bool _loading = false;

    [Inject] private NavigationManager NavManager { get; set; } = default!;
    [Inject] private IToastService ToastService { get; set; } = default!;
    [Inject] private IPaymentService PaymentService { get; set; } = default!;
    [Inject] private ICheckoutService CheckoutService { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "payment-option " + (Selected ? "active" : ""));
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "title");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnChange));
        builder.AddMarkupContent(5, "<div class=\"icon\"><img src=\"https://images.shopfront.example/logos/payment-icons/brand.svg\"></div>");
        builder.AddMarkupContent(6, "<div class=\"title\"><h3>Your Credits</h3></div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "expanded");
        builder.OpenElement(9, "i");
        builder.AddAttribute(10, "class", "fas " + (Selected ? "fa-chevron-down" : "fa-chevron-right"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (Selected)
        {
            // Formats an amount to two decimal places in the basket's currency code; the branches
            // below use it for every sum they show.
            string Format(decimal amount) =>
                CurrencyFormatter.ToFormattedCurrencyString(amount, CheckoutInfo!.Basket.CurrencyCode, 2);

            builder.OpenElement(11, "div");
            // Three cases follow: positive credit gets an offer, exactly zero gets a plain balance
            // line, and any other value, such as a negative balance, gets the warning.
            if (CheckoutInfo?.TotalCreditAvailable > 0)
            {
                var amountToPay = CheckoutInfo.AmountOutstanding;
                if (CheckoutInfo.Installments?.Count > 0)
                {
                    // Sorts installments by DateToTake, skips those with a PaymentID, and takes
                    // the first amount. For example, with 50 paid, then 30 and 20 unpaid, the
                    // amount is 30. If all are paid, FirstOrDefault is null and AmountOutstanding
                    // is kept.
                    amountToPay = CheckoutInfo.Installments
                        .OrderBy(i => i.DateToTake)
                        .Where(i => !i.PaymentID.HasValue)
                        .FirstOrDefault()?.Amount ?? amountToPay;
                }

                string offer;
                // With credit 40 and 30 due, the offer uses 30 and leaves 10; with credit 20 and
                // 30 due, it uses 20, leaves 0 and points to other methods for the rest.
                if (CheckoutInfo.TotalCreditAvailable >= amountToPay)
                {
                    offer = $"Would you like to use {Format(amountToPay)} to pay for this order? Your remaining balance would be {Format(CheckoutInfo.TotalCreditAvailable - amountToPay)}.";
                }
                else
                {
                    offer = $"Would you like to use {Format(CheckoutInfo.TotalCreditAvailable)} towards this order? Your remaining balance would be {Format(0)} and you would need to pay the rest via alternative methods.";
                }

                builder.OpenElement(12, "p");
                builder.AddAttribute(13, "class", "large");
                builder.AddMarkupContent(14, "You have ");
                builder.AddContent(15, Format(CheckoutInfo.TotalCreditAvailable));
                builder.AddContent(16, " credit available. ");
                builder.AddContent(17, offer);
                builder.CloseElement();
            }
            else if (CheckoutInfo!.TotalCreditAvailable == 0)
            {
                builder.OpenElement(18, "p");
                builder.AddAttribute(19, "class", "large");
                builder.AddMarkupContent(20, "You have ");
                builder.AddContent(21, Format(CheckoutInfo.TotalCreditAvailable));
                builder.AddMarkupContent(22, " credit on your account.");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(23, "<p class=\"large text-warning\">Unfortunately there has been a problem while calculating how much credit can be used. Please contact us.</p>");
            }

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "text-center");
            builder.OpenElement(26, "a");
            // Adds "disabled" as a class only; the click is still wired, and the _loading check in
            // the handler is what stops a repeat.
            builder.AddAttribute(27, "class", "button alert expanded " + (_loading ? "disabled" : ""));
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickUseCredit));
            if (_loading)
            {
                builder.AddMarkupContent(29, "<span>Using Credit....</span>");
            }
            else
            {
                builder.AddMarkupContent(30, "<span>Use Credit</span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private async Task OnChange()
    {
        await OnSelected.InvokeAsync("Credits");
    }

    private async Task OnClickUseCredit()
    {
        if (_loading)
            return;
        _loading = true;
        // Old validation errors are cleared and announced before the call, so stale messages
        // disappear while credit is applied.
        CheckoutInfo!.ValidationErrors.Clear();
        CheckoutInfo.NotifyValidationUpdates();
        // The result is read three ways: -1 means failure, 0 means credit covered the whole order,
        // and any other value is the amount still outstanding.
        var result = await PaymentService.UseCredit(CheckoutInfo!.OrderId);
        if (result == -1)
        {
            ToastService.ShowToast("Error while applying your credit. Please try aagain or contact us",
                ToastLevel.Error);
        }
        else if (result == 0)
        {
            // Credit account covered cost of whole order
            var confirmResult = await CheckoutService.ConfirmOrder(CheckoutInfo!.OrderId);

            // The order must be confirmed before leaving checkout; navigation to the success page
            // happens only when confirmation succeeds.
            if (confirmResult)
            {
                // forceLoad is false, so the success page loads through client-side navigation
                // without a full page reload.
                NavManager.NavigateTo($"/payment-success?orderId={CheckoutInfo.OrderId}", false);
            }
            else
            {
                ToastService.ShowToast("Error while applying your credit. Please try again or contact us",
                    ToastLevel.Error);
                // AmountOutstanding is left as it was here; the notification lets listeners
                // re-read the checkout after the failed confirmation.
                CheckoutInfo.NotifyAmountOutstanding();
            }
        }
        else
        {
            // If the service returns 60, AmountOutstanding becomes 60 and credit drops to 0, so
            // the next render takes the zero-credit branch and shows the new balance.
            CheckoutInfo.TotalCreditAvailable = 0;
            // Show partial coverage
            CheckoutInfo.AmountOutstanding = result;
            CheckoutInfo.NotifyAmountOutstanding();
        }

        // Runs on every path, including after navigation; the onclick callback then re-renders,
        // restoring the Use Credit label.
        _loading = false;
    }
}
