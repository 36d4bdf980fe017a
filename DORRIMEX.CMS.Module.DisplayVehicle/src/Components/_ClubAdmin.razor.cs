using System.Text.Json;
using System.Text.Json.Serialization;
using DORRIMEX.CMS.Common.DTOs;
using Microsoft.AspNetCore.Components;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Forms;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;
public partial class _ClubAdmin
{
    [Parameter]
    public ClubDTO Club { get; set; }

    private string _uploadedImgUrl = null;

    private bool _saving = false;
    private bool _showEdit = false;

    private async void OnValidSubmit(EditContext context)
    {
        // Blocks a second submit while an update is still in flight.
        if(_saving) return;
        
        _saving = true;

        // A pending upload replaces the banner only on save, and is cleared so it is applied once.
        if (!string.IsNullOrEmpty(_uploadedImgUrl))
        {
            Club.BannerUrl = _uploadedImgUrl;
            _uploadedImgUrl = null;
        }

        // The returned club replaces the local one, so edits show the stored values; on a refused
        // update the local one stays.
        Club = await DisplayCarService.UpdateClub(Club) ?? Club;

        _saving = false;
        // Needed because an async void handler is not awaited by the framework's re-render.
        this.StateHasChanged();
    }
}
