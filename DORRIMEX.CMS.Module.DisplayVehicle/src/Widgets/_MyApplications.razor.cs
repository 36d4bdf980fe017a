/*
 * Lists the user's vehicles without filtering by event, together with the clubs they administer,
 * which are looked up with Guid.Empty in place of an event id. The starting tab is read from the
 * "tab" query value, falling back to the garage. Every tab switch or refresh reloads the whole
 * vehicle list from the service.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Widgets;

public partial class _MyApplications : ComponentBase
{
    [Parameter] public MyApplications Widget { get; set; }

    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }

    private bool _loading = true;
    private eTabPageType _tabPage;
    private List<DisplayVehicleDTO> _vehicles;
    private DisplayVehicleDTO newVehicle;

    /// <summary>
    /// Counts SUBMITTED entries across all vehicles, and is 0 before the vehicle list has loaded.
    /// </summary>
    private int PendingApplications => _vehicles?.Sum(v => v.AssignedEventProducts.Count(a => a.Status == eEntryStatus.SUBMITTED)) ?? 0;
    private List<ClubDTO> _administeredClubs;

    protected override async Task OnInitializedAsync()
    {
        _administeredClubs = await DisplayCarService.GetAdministeredClubs(Guid.Empty);

        _vehicles = await DisplayCarService.GetVehicles();
        string tabId = HttpUtility.ParseQueryString(new Uri(NavManager.Uri).Query.ToLower()).Get("tab");
        // An absent or unrecognised tab value means garage.
        _tabPage = !string.IsNullOrEmpty(tabId) && Enum.TryParse<eTabPageType>(tabId, true, out var parsedTab) ? parsedTab : eTabPageType.GARAGE;
        _loading = false;
    }
    /// <summary>
    /// Only GARAGE and APPLICATIONS show the loading state while the list reloads. Every tab ends
    /// with _loading set to false.
    /// </summary>
    private async Task OnTabPageChanged(eTabPageType tab)
    {
        _tabPage = tab;
        if (tab == eTabPageType.GARAGE)
        {
            _loading = true;
        }
        else if (tab == eTabPageType.APPLICATIONS)
        {
            _loading = true;
        }
        _vehicles = await DisplayCarService.GetVehicles();
        _loading = false;

        StateHasChanged();
    }

    /// <summary>
    /// Reloads the list without setting _loading, so the current view stays visible during the
    /// call.
    /// </summary>
    private async Task OnRefresh()
    {
        _vehicles = await DisplayCarService.GetVehicles();
        StateHasChanged();
    }
}
