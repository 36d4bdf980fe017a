/*
 * Shows the basket summary and decides where checkout goes: the basket is loaded at initialization
 * and kept current through the service's update event, which Dispose unsubscribes from.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.TrackEntry.Widgets;

public partial class _Summary : IDisposable
{
    [Parameter]
    public PageWidget Widget { get; set; }

    private BasketDTO _basket;

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private ICheckoutService CheckoutService { get; set; }

    [Inject]
    private IWebBasketService BasketService { get; set; }

    protected override void OnInitialized()
    {
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    protected override async Task OnInitializedAsync()
    {
        _basket = await BasketService.GetBasketExt(true);
    }

    private async Task OnClickCheckout()
    {
        // Any item group whose venue name contains "navarra", in any letter case, sends the user
        // to the insurance page; a null basket, group list or venue name counts as false.
        var isInsurance = (_basket?.ItemGroups?.FirstOrDefault(ig => ig.VenueFullName?.ToLower()?.Contains("navarra") ?? false)) != null;

        if (isInsurance)
        {
            NavManager.NavigateTo("/insurance", false, false);
        }
        else
        {
            // Only this path creates a checkout, and the returned order id is passed to the
            // checkout page in the query string.
            var orderId = await CheckoutService.CreateCheckout();

            NavManager.NavigateTo("/checkout?orderId=" + orderId, false, false);            
        }        
    }

    private async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
