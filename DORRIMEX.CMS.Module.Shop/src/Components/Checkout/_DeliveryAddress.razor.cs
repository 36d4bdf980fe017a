/*
 * Blazor code-behind for a delivery address picker that reads the cascaded checkout data and, when
 * an address is picked, leaves change mode and passes that address, possibly null, to the parent
 * through AddressChanged.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public partial class _DeliveryAddress
{
    bool _change;

    [CascadingParameter(Name = "CheckoutInfo")] 
    public CheckoutDTO? CheckoutInfo { get; set; }

    [Inject] IStringLocalizer<_InvoiceAddress> L { get; set; } = null!;

    [Parameter] public EventCallback<DORRIMEX.CMS.Common.DTOs.Consumer.AddressDTO?> AddressChanged { get; set; }

    async Task OnAddressSelected(DORRIMEX.CMS.Common.DTOs.Consumer.AddressDTO? address)
    {
        // Cleared before awaiting the callback, so change mode has ended when the parent handles
        // the address.
        _change = false;
        await AddressChanged.InvokeAsync(address);
    }
}
