/*
 * Renders a top-bar clipboard icon with a count; on click it asks page JavaScript to scroll the
 * entry list into view. The count is recomputed on each render from the Vehicles parameter.
 */
using System.Collections.Generic;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _BasketIconOverride : ComponentBase
{
    [Inject] private TopBarIconService TopBarIconService { get; set; }
    [Inject] private IJSRuntime JsRunTime { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }

    [Parameter] public List<DisplayVehicleDTO> Vehicles { get; set; }
    
    /// <summary>
    /// Counts products whose status is Applied, summed over all vehicles; for example, vehicles
    /// with 1 and 2 Applied products show 3. A null or empty Vehicles list gives 0.
    /// </summary>
    private int PendingApplicationCount
    {
        get
        {
            if (Vehicles?.Count > 0)
            {
                return Vehicles.Sum(a => a.AssignedEventProducts.Count(b => b.Status == eEntryStatus.Applied));
            }

            return 0;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "icon menu-a");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.AddMarkupContent(3, "<i class=\"fal fa-clipboard-list\"></i> ");
        builder.OpenElement(4, "span");
        builder.AddContent(5, PendingApplicationCount);
        builder.CloseElement();
        builder.CloseElement();
    }
    
    private async Task OnClick()
    {
        // Calls the global JavaScript function ScrollElementIntoView with the element id
        // "entry-list"; if the page does not define that function, the call fails with a
        // JSException.
        await JsRunTime.InvokeVoidAsync("ScrollElementIntoView", "entry-list");
    }
}
