/*
 * Moves a dragged spectator into another group. The move is sent to the track entry service first,
 * and only when that call succeeds is the local event model changed, so the screen never shows a
 * move the server refused. _spectatorBeingDragged is set by a drag start elsewhere and must hold a
 * spectator with an OrderItemId before OnDropped runs.
 */
using static DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using EventManageDTO = DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    public partial class _SpectatorMoveMode : ComponentBase
    {
        [Parameter]
        public EventManageDTO EventInfo { get; set; }

        private ParticipantDTO _spectatorBeingDragged;

        private async Task OnDropped( GroupDTO group )
        {
            // A spectator hangs under a slot rather than under the group, so the group's first
            // slot becomes its new parent, and a group without slots cannot take it.
            var newParentSlot = group.Slots.FirstOrDefault();
            if (newParentSlot == null)
            {
                ToastService.ShowToast("Error moving spectator to this group, no slot found to place it in. Please contact us for support", Common.Enumerations.ToastLevel.Error);
                return;
            }

            if (!await TrackEntryService.MoveOptionalExtraToSlot(_spectatorBeingDragged.OrderItemId.Value, newParentSlot.Id))
            {
                ToastService.ShowToast("Error moving spectator to this group. Please contact us for support", Common.Enumerations.ToastLevel.Error);
                return;
            }
            _spectatorBeingDragged.GroupId = group.Id;

            // Takes the spectator out of its old slot. The inner break leaves the slot loop and
            // found stops the group loop, so only the first match is removed.
            bool found = false;
            foreach (var g in EventInfo.Groups)
            {
                if (found) break;
                foreach (var s in g.Slots)
                {
                    var index = s.AdditionalParticipants.IndexOf(_spectatorBeingDragged);
                    if(index >= 0)
                    {
                        s.AdditionalParticipants.RemoveAt(index);
                        found = true;

                        break;
                    }
                }
            }
            // Added to the new slot after removal, so it never shows up twice.
            newParentSlot.AdditionalParticipants.Add(_spectatorBeingDragged);

            await InvokeAsync(StateHasChanged);
        }


        [Inject]
        private IStringLocalizer<_OrderManage> L { get; set; }
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IQuestionnaireService QuestionnaireService { get; set; }
        [Inject]
        private ITrackEntryService TrackEntryService { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
    }
}
