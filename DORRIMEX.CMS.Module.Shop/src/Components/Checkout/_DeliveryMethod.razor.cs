/*
 * Lets a checkout user pick a delivery option, choose to have electronically deliverable items
 * posted as well, and change the delivery address. Each action saves through the checkout service
 * for the cascaded order's id. It then tells the parent through callbacks, or updates the shared
 * CheckoutInfo and re-renders.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
    public partial class _DeliveryMethod : ComponentBase
    {
        #region Properties

        [CascadingParameter(Name = "CheckoutInfo")]
        public CheckoutDTO CheckoutInfo { get; set; }

        [Parameter]
        public EventCallback<DeliveryOptionDTO> DeliveryOptionSelected { get; set; }

        [Parameter]
        public bool PostingElectronicItems { get; set; } = false;

        [Parameter]
        public EventCallback<bool> PostingElectronicItemsChanged { get; set; }

        #endregion Properties

        #region Injected Properties

        [Inject]
        IStringLocalizer<_DeliveryMethod> L { get; set; }

        [Inject]
        private ICheckoutService CheckoutService { get; set; }

        #endregion Injected Properties

        #region Computed Properties

        private bool HasPrintAtHomeItems => CheckoutInfo.Basket.ItemGroups.Any(ig => ig.CanBeDeliveredElectronic);
        /// <summary>
        /// This is true whenever the parent has switched posting on. Otherwise it is true only if
        /// an item group can be posted but not delivered electronically, so an all-electronic
        /// basket yields false.
        /// </summary>
        private bool HasPostagedItems
        {
            get
            {
                if (PostingElectronicItems) return true;
                return CheckoutInfo.Basket.ItemGroups.Any(ig => (ig.CanBePosted && !ig.CanBeDeliveredElectronic));
            }
        }

        #endregion Computed Properties

        #region Methodss
        /// <summary>
        /// The option's own Loading flag blocks repeat clicks while its save runs. The parent hears
        /// of the choice only after the service call completes, and the flag is cleared before
        /// re-rendering.
        /// </summary>
        private async Task OnClick(DeliveryOptionDTO deliveryOption)
        {
            if (deliveryOption.Loading)
                return;

            deliveryOption.Loading = true;
            await CheckoutService.SetDeliveryOption(CheckoutInfo.OrderId, deliveryOption.Id);
            await DeliveryOptionSelected.InvokeAsync(deliveryOption);

            deliveryOption.Loading = false;
            StateHasChanged();
        }

        private bool _changing = false;
        private async Task OnClickPostAsWell()
        {
            // This drops clicks that arrive while an earlier toggle is still awaiting.
            if (_changing)
                return;
            _changing = true;

            bool postingAsWell = !PostingElectronicItems;
            // Switching posting off clears any saved option, sending Guid.Empty to the service and
            // null to the parent, before the new toggle value is reported.
            if (!postingAsWell)
            {
                // We need to remove the delivery option, if there was one
                await CheckoutService.SetDeliveryOption(CheckoutInfo.OrderId, Guid.Empty);
                await DeliveryOptionSelected.InvokeAsync(null);
            }

            await PostingElectronicItemsChanged.InvokeAsync(postingAsWell);
            _changing = false;
        }

        private async Task OnDeliveryAddressChanged(AddressDTO address)
        {
            // The existing delivery name is kept and sent with the new address, and the shared
            // CheckoutInfo is updated only after the save.
            await CheckoutService.UpdateDeliveryAddress(CheckoutInfo.OrderId, new DeliveryInfoDTO()
            {
                Name = CheckoutInfo.DeliveryName,
                Address = address
            });
            CheckoutInfo.DeliveryAddress = address;
            StateHasChanged();
        }
        #endregion Methods
    }
}
