/*
 * Applies a voucher code to the current checkout order through the payment service. Choosing this
 * method reports "Voucher" to the parent through OnSelected. When the voucher covers the whole
 * amount, the order is confirmed and the browser goes to the success page. When it covers only
 * part, the shared CheckoutInfo gets the new outstanding amount and its listeners are notified.
 * The _applying flag stops overlapping requests while one is running.
 */
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public partial class _Method_Voucher : PaymentMethodBase
{
    private bool _applying = false;
    private string _voucherCode = "";

    [Inject] private IStringLocalizer<_PaymentMethods> L { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private IPaymentService PaymentService { get; set; } = null!;
    [Inject] private ICheckoutService CheckoutService { get; set; } = null!;
    #region Methods
    private async Task OnChange()
    {
        await OnSelected.InvokeAsync("Voucher");
    }

    private async Task OnClick()
    {
        // Nothing is sent while an earlier apply is still running or when no code has been
        // entered.
        if (_applying || string.IsNullOrEmpty(_voucherCode))
            return;

        _applying = true;

        // Old validation errors are cleared and announced so they don't stay on screen during the
        // new attempt.
        CheckoutInfo.ValidationErrors.Clear();
        CheckoutInfo.NotifyValidationUpdates();

        // Apply Voucher
        var useVoucherResult = await PaymentService.UseVoucher(CheckoutInfo.OrderId, _voucherCode);
        // A null result and a non-success result both show an error toast and leave the totals
        // unchanged.
        if(useVoucherResult == null)
        {
            ToastService.ShowToast("Error while applying your voucher. Please try again or contact us", DORRIMEX.CMS.Common.Enumerations.ToastLevel.Error);
        }
        else if (useVoucherResult.Result != DORRIMEX.CMS.Common.Enumerations.ePaymentRequestResponse.Success)
        {
            ToastService.ShowToast($"Error while applying your voucher {useVoucherResult.Result}. Please try again or contact us", DORRIMEX.CMS.Common.Enumerations.ToastLevel.Error);
        }
        else
        {
            // For a 50 order, a 50 voucher leaves 0, so the order is confirmed; a 20 voucher
            // leaves 30, which is stored in CheckoutInfo instead.
            if(useVoucherResult.AmountOutstanding == 0)
            {
                bool orderConfirmed = await CheckoutService.ConfirmOrder(CheckoutInfo.OrderId);

                if(orderConfirmed)
                {
                    // Redirect to success
                    NavManager.NavigateTo($"/payment-success?orderId={CheckoutInfo.OrderId}");
                }
                else
                {
                    // We applied voucher but could not confirm the order. From user perspective olny toast will appear
                    ToastService.ShowToast("Error while applying your voucher. Please try again or contact us", DORRIMEX.CMS.Common.Enumerations.ToastLevel.Error);
                    CheckoutInfo.NotifyAmountOutstanding();
                    // The flag is reset here because the early return skips the reset at the end.
                    _applying = false;
                    return;
                }
            }
            else
            {
                // We didn't covered all of the amount outstanding but at least we applied a voucher - refresh checkout totals
                CheckoutInfo.AmountOutstanding = useVoucherResult.AmountOutstanding;
                CheckoutInfo.NotifyAmountOutstanding();
            }
        }

        // Reached on every path except the early return above, so another attempt can be made.
        _applying = false;
    }
    #endregion
}
