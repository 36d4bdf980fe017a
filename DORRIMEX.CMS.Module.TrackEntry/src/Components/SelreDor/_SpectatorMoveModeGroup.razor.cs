/*
 * Acts as the drop target for one group while spectators are moved: it lights up when a spectator
 * from another group is dragged over it and, on drop, hands its group to OnDropped. Enter and
 * leave also fire for child elements, so a counter tracks nesting depth and the highlight only
 * clears on the last leave.
 */
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using static DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    public partial class _SpectatorMoveModeGroup : ComponentBase
    {
        [Parameter]
        public GroupDTO Group { get; set; }

        [Parameter]
        public ParticipantDTO SpectatorBeingDragged { get; set; }

        [Parameter]
        public EventCallback<ParticipantDTO> SpectatorBeingDraggedChanged { get; set; }

        [Parameter]
        public EventCallback<GroupDTO> OnDropped { get; set; }

        private string _dropClass { get; set; } = "";

        private int _dragCounter { get; set; }

        private void HandleDragEnter()
        {
            // Dragging over the spectator's own group neither lights up nor counts, since a drop
            // there is refused.
            if (SpectatorBeingDragged?.GroupId == Group.Id) return;
            _dropClass = "can-drop";
            _dragCounter++;
        }


        private void HandleDragLeave()
        {
            _dragCounter--;
            if (_dragCounter <= 0)
            {
                _dropClass = "";
                _dragCounter = 0;
            }
        }

        private async Task HandleDrop(DragEventArgs e)
        {
            _dropClass = "";
            _dragCounter = 0;

            // The highlight and counter are reset before this check, so a refused drop still
            // clears them.
            if (SpectatorBeingDragged == null || SpectatorBeingDragged.GroupId == Group.Id) return;

            await OnDropped.InvokeAsync(Group);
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
