/*
 * Shows a signed-in user's vehicles and entry questions for one event, but only when the event is
 * on sale; otherwise vehicles, questions and clubs are left null. The active tab comes from the
 * "tab" query value, both at start-up and after every navigation. On the first parameter set for a
 * widget object, the event's variant prices are refreshed and a flag on the widget stops that from
 * running again. OnInitialized subscribes to navigation changes and to the service's
 * vehicle-refresh event, and Dispose removes both handlers.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Widgets;

public partial class _EventApply : ComponentBase, IDisposable
{
    [Parameter] public EventApply Widget { get; set; }

    [Inject] private IProductService ProductService { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IModalService ModalService { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }

    private bool _loading = true;
    private bool _error = false;
    private bool _isEventOnSale = true;

    private eTabPageType _tabPage;
    private List<DisplayVehicleDTO> _vehicles;
    private List<QuestionDTO> _questions;
    /// <summary>
    /// Counts SUBMITTED entries across all vehicles, for example 1 on one vehicle and 2 on another
    /// gives 3; it is 0 while _vehicles is null.
    /// </summary>
    private int PendingApplications => _vehicles?.Sum(v => v.AssignedEventProducts.Count(a => a.Status == eEntryStatus.SUBMITTED)) ?? 0;
    private List<ClubDTO> _administeredClubs;

    protected override void OnInitialized()
    {
        NavManager.LocationChanged += OnPageChanged;
        DisplayCarService.OnRefreshVehicles += OnRefreshVehicles;
    }

    protected override async Task OnInitializedAsync()
    {
        // The query is lowercased before parsing, so "?TAB=Garage" is read the same as
        // "?tab=garage".
        string tabId = HttpUtility.ParseQueryString(new Uri(NavManager.Uri).Query.ToLower()).Get("tab");
        // An absent, empty or unrecognised tab value means the garage.
        _tabPage = !string.IsNullOrEmpty(tabId) && Enum.TryParse(tabId, true, out eTabPageType tab) ? tab : eTabPageType.GARAGE;

        // When the event is not on sale, the lookups below are skipped and only _loading changes.
        _isEventOnSale = await ProductService.IsEventOnSale(Widget.EventId);
        if (_isEventOnSale)
        {
            _administeredClubs = await DisplayCarService.GetAdministeredClubs(Widget.EventId);

            var info = await DisplayCarService.GetEventApplyInfo(Widget.EventId);
            _vehicles = info.Vehicles;
            _questions = info.Questions;
        }

        _loading = false;
    }

    protected override async Task OnParametersSetAsync()
    {
        if (Widget != null && !Widget.RefreshedPrices)
        {
            // The flag is set before the awaited call, so a second parameter set arriving
            // meanwhile does not start another refresh.
            Widget.RefreshedPrices = true;

            var itemIds = Widget.BaseProducts.SelectMany(bp => bp.Variants).Select(v => v.ItemId).ToList();          // Refresh unit prices
            if (itemIds.Count > 0)
            {
                var productsData = await ProductService.GetProductData(itemIds, string.Empty);

                if (productsData != null)
                {
                    foreach (var product in productsData)
                    {
                        foreach (var bp in Widget.BaseProducts)
                        {
                            // A returned product updates every matching variant, and
                            // QuantityRequired is reset to 1. Variants with no matching product
                            // keep their old prices.
                            foreach (var v in bp.Variants.Where(a => a.ItemId == product.ItemId))
                            {
                                v.UnitPriceIncVat = product.UnitPriceIncVAT;
                                v.GatePriceIncVat = product.GatePriceIncVat;
                                v.QuantityRequired = 1;
                            }
                        }
                    }
                }
            }

            // This runs even when there were no item ids or no data came back, so no variant is
            // left showing a price as loading.
            foreach (var bp in Widget.BaseProducts)             // Clear the price loading state
            {
                bp.Variants.ForEach(a => a.PriceLoading = false);
            }
        }
    }
    /// <summary>
    /// CALENDAR leaves the page for the site root rather than switching tab. Any other tab is kept
    /// and the vehicle list is reloaded.
    /// </summary>
    private async Task OnTabPageChanged(eTabPageType tab)
    {
        if (tab == eTabPageType.CALENDAR)
        {
            NavManager.NavigateTo("/", false);
        }
        else
        {
            _tabPage = tab;
            _vehicles = await DisplayCarService.GetVehicles(Widget.EventId);
            StateHasChanged();
        }
    }

    /// <summary>
    /// The service raises this outside the component's own UI events, so StateHasChanged is called
    /// to show the reloaded list.
    /// </summary>
    private async Task OnRefreshVehicles(object sender, string args)
    {
        _vehicles = await DisplayCarService.GetVehicles(Widget.EventId);
        StateHasChanged();
    }

    /// <summary>
    /// Applies the same tab rule as OnInitializedAsync, reading the current NavManager.Uri rather
    /// than the event arguments.
    /// </summary>
    protected void OnPageChanged(object sender, LocationChangedEventArgs e)
    {
        string tabId = HttpUtility.ParseQueryString(new Uri(NavManager.Uri).Query.ToLower()).Get("tab");
        _tabPage = !string.IsNullOrEmpty(tabId) && Enum.TryParse(tabId, true, out eTabPageType tab) ? tab : eTabPageType.GARAGE;
    }
    /// <summary>
    /// Both handlers must be removed here, or the service and navigation manager would keep calling
    /// this component after it is gone.
    /// </summary>
    public void Dispose()
    {
        NavManager.LocationChanged -= OnPageChanged;
        DisplayCarService.OnRefreshVehicles -= OnRefreshVehicles;
    }
}
