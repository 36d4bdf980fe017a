/*
 * Applies a discount code typed by the user to the current order through the checkout service. A
 * failed attempt shows a localized reason inline. A successful one raises a toast and notifies the
 * parent through OnDiscountCodeApplied.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
    public partial class _DiscountCodes : ComponentBase
    {
        #region Properties

        [CascadingParameter(Name = "CheckoutInfo")]
        public CheckoutDTO CheckoutInfo { get; set; }

        [Parameter]
        public EventCallback OnDiscountCodeApplied { get; set; }

        string _discountCode = "";

        #endregion Properties

        #region Injected Properties

        [Inject]
        IStringLocalizer<_DiscountCodes> L { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ICheckoutService CheckoutService { get; set; }
        #endregion Injected Properties

        #region Methodss

        public class TempModel
        {
            public string DiscountCode { get; set; }
        }

        private string _result = null;
        private bool _applying = false;
        /// <summary>
        /// An empty code is ignored, and _applying drops clicks while an earlier request is still
        /// pending.
        /// </summary>
        private async Task OnClick()
        {
            if (string.IsNullOrEmpty(_discountCode))
                return;

            if (_applying) 
                return;
            _applying = true;

            ePromoCodeResult result = await CheckoutService.AddDiscountCode(CheckoutInfo.OrderId, _discountCode);

            if (result != ePromoCodeResult.Success)
            {
                // The enum value's name is used as the localization key, so each non-success
                // result needs a matching resource entry to show readable text.
                _result = L[result.ToString()];
                StateHasChanged();
            }
            else
            {
                // The applied code is passed as the format argument of the SuccessCode message.
                ToastService.ShowToast(L["SuccessCode", _discountCode], ToastLevel.Success);
                await OnDiscountCodeApplied.InvokeAsync();
            }
            _applying = false;
        }
        #endregion Methods
    }
}
