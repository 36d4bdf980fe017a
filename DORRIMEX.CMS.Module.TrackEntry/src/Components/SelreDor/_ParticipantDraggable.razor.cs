/*
 * Handles HTML drag-and-drop for one slot: starting a drag reports this slot to the parent via
 * DraggingSlotChanged, and dropping onto a different slot passes this slot to OnDropped.
 */
using static DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    public partial class _ParticipantDraggable : ComponentBase
    {
        [Parameter]
        public SlotDTO Slot { get; set; }

        [Parameter]
        public SlotDTO DraggingSlot { get; set; }

        [Parameter]
        public EventCallback<SlotDTO> DraggingSlotChanged { get; set; }

        [Parameter]
        public EventCallback<SlotDTO> OnDropped { get; set; }

        private string _dropClass { get; set; } = "";

        /// <summary>
        /// Counts enter events not yet matched by leave events, so moving over child elements keeps
        /// the "can-drop" class until the pointer has left the slot.
        /// </summary>
        private int _dragCounter { get; set; }

        private void HandleDragStart()
        {
            DraggingSlotChanged.InvokeAsync(Slot);
        }

        private void HandleDragEnter()
        {
            if (DraggingSlot?.Id == Slot.Id) return;
            _dropClass = "can-drop";
            _dragCounter++;
        }


        private void HandleDragLeave()
        {
            _dragCounter--;
            if (_dragCounter <= 0)
            {
                _dropClass = "";
                // Clamped because leave still decrements when enter was ignored for the dragged
                // slot itself.
                _dragCounter = 0;
            }
        }

        private async Task HandleDrop(DragEventArgs e)
        {
            // Cleared before the guard so that a drop on the source slot also resets the
            // highlight.
            _dropClass = "";
            _dragCounter = 0;

            if (DraggingSlot == null || DraggingSlot.Id == Slot.Id) return;

            await OnDropped.InvokeAsync(Slot);
        }

        [Inject]
        private ITrackEntryService TrackEntryService { get; set; }
    }
}
