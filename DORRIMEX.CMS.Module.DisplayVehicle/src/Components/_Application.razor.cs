/*
 * Renders a vehicle application page with two columns: a main column listing vehicles that still
 * have products not yet Applied, with checkout buttons, and a side column holding the basket. The
 * basket is stored only by OnBasketUpdated, which is attached to the basket service in
 * OnInitialized and detached in Dispose. OnInitializedAsync asks the service for the basket and
 * then clears the loading flag. Each basket update stores the new basket, asks the display car
 * service to refresh vehicles, and re-renders. The InBasket flag computed at render time goes to
 * every continue button, so they all enable or disable together.
 */
using System.Linq;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using DORRIMEX.CMS.Shared.UI;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _Application : ComponentBase, IDisposable
{
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }

    [Parameter] public EventApply Widget { get; set; }

    [Parameter] public List<DisplayVehicleDTO> Vehicles { get; set; }
    
    private bool _loading { get; set; } = true;

    private BasketDTO _basket;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // True when at least one vehicle has an assigned product with status InBasket; a null
        // Vehicles list or a null product list counts as false.
        bool anyApplicationsInBasket = Vehicles?.Any(v => v.AssignedEventProducts?.Any(e => e.Status == eEntryStatus.InBasket) ?? false) ?? false;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-x grid-padding-x");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cell large-8 small-12");
        // Order of cases: the loading spinner wins, then a null Vehicles after loading is shown as
        // a load error, then a non-empty list is shown, and an empty list gets the empty-garage
        // message.
        if (_loading)
        {
            builder.OpenComponent<_Loading>(6);
            builder.CloseComponent();
        }
        else if (Vehicles == null)
        {
            builder.AddMarkupContent(7, "<p class=\"error\">Unfortunately there was an error when trying to load your vehicles. Please refresh and try again.</p>");
        }
        else if (Vehicles.Count > 0)
        {
            builder.OpenComponent<_ApplicationContinueButton>(8);
            builder.AddComponentParameter(9, "Widget", Widget);
            builder.AddComponentParameter(10, "AnyApplicationsInBasket", anyApplicationsInBasket);
            builder.CloseComponent();

            // A vehicle is listed only if at least one of its products has a status other than
            // Applied; for example, a vehicle whose products are all Applied is skipped.
            foreach (var vehicle in Vehicles.Where(a => a.AssignedEventProducts.Count(b => b.Status != eEntryStatus.Applied) > 0))
            {
                builder.OpenComponent<_Vehicle>(11);
                builder.AddComponentParameter(12, "Widget", Widget);
                builder.AddComponentParameter(13, "DisplayCar", vehicle);
                builder.AddComponentParameter(14, "OnRefresh", EventCallback.Factory.Create(this, OnRefresh));
                builder.AddComponentParameter(15, "AllowAddToBasket", true);
                builder.AddComponentParameter(16, "AllowEditVehicle", false);
                builder.CloseComponent();
            }

            // The lower button depends on the total count of non-Applied products across all
            // vehicles, so it appears exactly when the loop above listed at least one vehicle.
            if (Vehicles.Sum(a => a.AssignedEventProducts.Count(e => e.Status != eEntryStatus.Applied)) > 0)
            {
                builder.OpenComponent<_ApplicationContinueButton>(17);
                builder.AddComponentParameter(18, "Widget", Widget);
                builder.AddComponentParameter(19, "AnyApplicationsInBasket", anyApplicationsInBasket);
                builder.CloseComponent();
            }
        }
        else
        {
            builder.AddMarkupContent(20, "<p><b>You have not added any vehicles to your garage yet.</b> Please add a new vehicle to start your application process</p>");
        }
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "cell large-4 show-for-large");

        builder.OpenComponent<_Basket>(23);
        builder.AddComponentParameter(24, "BasketDTO", _basket);
        builder.CloseComponent();

        // Projects another continue button into the section named basket-button-container, so it
        // renders wherever the matching outlet sits in the layout, in addition to the button
        // below.
        builder.OpenComponent<SectionContent>(25);
        builder.AddComponentParameter(26, "SectionName", "basket-button-container");
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<_ApplicationContinueButton>(28);
            childBuilder.AddComponentParameter(29, "Widget", Widget);
            childBuilder.AddComponentParameter(30, "AnyApplicationsInBasket", anyApplicationsInBasket);
            childBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<_ApplicationContinueButton>(31);
        builder.AddComponentParameter(32, "Widget", Widget);
        builder.AddComponentParameter(33, "AnyApplicationsInBasket", anyApplicationsInBasket);
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
    
    protected override void OnInitialized()
    {
        // Attached in the synchronous OnInitialized, which runs before OnInitializedAsync, so the
        // handler is already in place when the basket is requested.
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    protected override async Task OnInitializedAsync()
    {
        await BasketService.GetBasketExt(true);

        // The framework re-renders once OnInitializedAsync completes, which replaces the spinner
        // with the vehicle list.
        _loading = false;
    }

    private async Task OnClickEmptyBasket()
    {
        await OnRefresh();
    }
    
    private async Task OnRefresh()
    {
        await DisplayCarService.NotifyRefreshVehicles();
        // An explicit re-render is needed because this also runs from a service event, which,
        // unlike a UI event, does not trigger a render by itself.
        StateHasChanged();
    }
    
    async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;
        await OnRefresh();
    }

    public void Dispose()
    {
        // Detaching stops the service from calling into this component after it has been removed.
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
