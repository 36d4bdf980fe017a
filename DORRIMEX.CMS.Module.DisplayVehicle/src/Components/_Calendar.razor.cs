/*
 * Loads the event list once through the display-car service during initialization, then clears the
 * loading flag so rendering switches from the spinner to the calendar.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public partial class _Calendar{
    private bool _loading = true;
    private List<EventInfoDTO> _events;

    protected override async Task OnInitializedAsync()
    {
        _events = await DisplayCarService.GetEvents();

        _loading = false;
    }
}
