/*
 * Keeps the current basket for the insurance widget: it loads it once during initialization, then
 * replaces it and re-renders whenever the basket service raises its update event.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.TrackEntry.Widgets;

public partial class _Insurance : IDisposable
{
    [Parameter]
    public PageWidget Widget { get; set; }

    private BasketDTO _basket;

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

    private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;

        StateHasChanged();

        return Task.FromResult(0);
    }

    public void Dispose()
    {
        // The service holds a reference to this handler, so without unsubscribing it would keep
        // calling a disposed component.
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
