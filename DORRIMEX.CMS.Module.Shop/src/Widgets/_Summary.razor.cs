/*
 * Keeps the summary widget's basket copy current. It fetches the basket once during async
 * initialization, then replaces it each time the basket service raises its update event, attached
 * in OnInitialized and detached in Dispose.
 */
#nullable disable
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace DORRIMEX.CMS.Module.Shop.Widgets
{
    public partial class _Summary : IDisposable
    {
        [Parameter]
        public PageWidget Widget { get; set; }

        private Common.DTOs.Basket.BasketDTO _basket;

        protected override void OnInitialized()
        {
            BasketService.OnBasketUpdated += OnBasketUpdated;
        }

        protected override async Task OnInitializedAsync()
        {
            _basket = await BasketService.GetBasketExt(true);
        }

        private async Task OnBasketUpdated(Common.DTOs.Basket.BasketDTO basket, bool fromInitialized)
        {
            _basket = basket;
            // InvokeAsync runs the re-render on the component's dispatcher, since the update event
            // can be raised from outside it.
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            BasketService.OnBasketUpdated -= OnBasketUpdated;
        }

        [Inject]
        private IWebBasketService BasketService { get; set; }
    }
}
