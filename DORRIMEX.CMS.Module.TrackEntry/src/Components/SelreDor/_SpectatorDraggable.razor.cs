/*
 * Publishes its spectator as the one being dragged when a drag starts, through the
 * SpectatorBeingDraggedChanged callback, so a parent can hold the dragged spectator and its drop
 * targets can compare their group against it.
 */
using static DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    public partial class _SpectatorDraggable : ComponentBase
    {
        [Parameter]
        public ParticipantDTO Spectator { get; set; }

        [Parameter]
        public ParticipantDTO SpectatorBeingDragged { get; set; }

        [Parameter]
        public EventCallback<ParticipantDTO> SpectatorBeingDraggedChanged { get; set; }

        private void HandleDragStart()
        {
            SpectatorBeingDraggedChanged.InvokeAsync(Spectator);
        }

        [Inject]
        private ITrackEntryService TrackEntryService { get; set; }
    }
}
