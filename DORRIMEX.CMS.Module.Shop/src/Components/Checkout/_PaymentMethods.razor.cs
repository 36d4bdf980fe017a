/*
 * Tracks which payment method is selected for the cascaded CheckoutInfo. Child components report a
 * choice through OnSelected, which re-renders the list. At initialization, available credit
 * preselects "Credits", and every parameter update switches to "CreditCard" when credit is exactly
 * zero.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

public partial class _PaymentMethods : ComponentBase
{
    private string _selectedOption { get; set; } = "";

    [CascadingParameter(Name = "CheckoutInfo")]
    public CheckoutDTO CheckoutInfo { get; set; } = null!;

    [Inject] private IStringLocalizer<_PaymentMethods> L { get; set; } = null!;
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private IWebBasketService BasketService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    protected override void OnInitialized()
    {
        // A null CheckoutInfo makes this comparison false, so nothing is preselected.
        if (CheckoutInfo?.TotalCreditAvailable > 0)
            _selectedOption = "Credits";
    }

    private void OnSelected(string option)
    {
        _selectedOption = option;

        StateHasChanged();
    }

    protected override void OnParametersSet()
    {
        // Blazor calls this after OnInitialized, so zero credit overrides any earlier choice.
        if (CheckoutInfo?.TotalCreditAvailable == 0)
            _selectedOption = "CreditCard";
    }
}
