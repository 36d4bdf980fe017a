/*
 * Backs one participant slot of an order item: the logged-in user can claim the slot, an email can
 * be invited, an unsaved entry can be cleared, or a saved participant removed. Each action edits
 * the bound Participant object in place, and all but OnClickCancel set its Saving flag, which
 * every action checks so that a second click during an await does nothing. Claiming and removing
 * save directly through the track entry service. Inviting instead hands the participant to the
 * parent through OnInviteParticipant and then reads Invited to see whether the invite took.
 */
using static DORRIMEX.CMS.Common.DTOs.TrackEntry.EventManageDTO;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Components
{
    public class ParticipantBase : ComponentBase
    {
        [Inject] protected NavigationManager NavManager { get; set; }
        [Inject] protected ITrackEntryService TrackEntryService { get; set; }
        [Inject] protected IToastService ToastService { get; set; }
        [Inject] protected IStringLocalizer<_Participant> L { get; set; }

        [Parameter] public Guid OrderItemId { get; set; }
        [Parameter] public ParticipantDTO Participant { get; set; }
        [Parameter] public ParticipantDTO LoggedInUser { get; set; }
        [Parameter] public bool LoggedInUserIsParticipant { get; set; }
        [Parameter] public EventCallback<bool> LoggedInUserIsParticipantChanged { get; set; }

        [Parameter] public bool IsParticipant { get; set; } = true;
        [Parameter] public EventCallback<ParticipantDTO> OnInviteParticipant { get; set; }
        /// <summary>
        /// Copies the logged-in user's identity onto the slot, stamps Invited with the current UTC
        /// time, saves it, and only then tells the parent that the user now takes part.
        /// </summary>
        protected async Task OnClickIAmParticipant()
        {
            if (Participant.Saving) return;
            Participant.Saving = true;

            Participant.Id = LoggedInUser.Id;
            Participant.Firstname = LoggedInUser.Firstname;
            Participant.Lastname = LoggedInUser.Lastname;
            Participant.Email = LoggedInUser.Email;
            Participant.Invited = DateTime.UtcNow;

            await TrackEntryService.SetParticipant(OrderItemId, Participant);

            await LoggedInUserIsParticipantChanged.InvokeAsync(true);

            Participant.Saving = false;
        }
        /// <summary>
        /// Requires an email. An existing Id is kept so re-inviting updates the same participant; a
        /// new Id is made only when none is set, and dropped again when the invite is not accepted.
        /// </summary>
        protected async Task OnClickInvite()
        {
            if (string.IsNullOrEmpty(Participant.Email)) return;
            if (Participant.Saving) return;

            var newId = !Participant.Id.HasValue;
            if (newId)
            {
                Participant.Id = Guid.NewGuid();
            }
            Participant.Saving = true;
            Participant.OrderItemId = OrderItemId;

            // Re-renders before the await, so the Saving state and the new Id show while the
            // parent handles the invite.
            StateHasChanged();

            // Null names become empty strings before the participant is handed on; only an email
            // is required.
            if (Participant.Firstname == null) Participant.Firstname = "";
            if (Participant.Lastname == null) Participant.Lastname = "";

            await OnInviteParticipant.InvokeAsync(Participant);
            // If Invited is still unset after the callback, the invite is treated as not accepted.
            // Only an Id made just above is cleared, so an existing participant keeps its Id.
            if (newId && !Participant.Invited.HasValue) Participant.Id = null;

            Participant.Saving = false;
        }
        /// <summary>
        /// Clears the slot locally only; nothing is sent to the service, so a saved participant
        /// stays saved until OnClickRemove runs.
        /// </summary>
        protected void OnClickCancel()
        {
            if (Participant.Saving) return;

            Participant.Id = null;
            Participant.Firstname = "";
            Participant.Lastname = "";
            Participant.Email = "";
            Participant.Invited = null;
        }
        /// <summary>
        /// OnClickRemove sets this back to false once the removal is saved.
        /// </summary>
        protected bool _showRemoveWarning = false;
        protected async Task OnClickRemove()
        {
            if (Participant.Saving) return;
            Participant.Saving = true;

            // This compare must run before the Id is cleared below, or it could never match.
            if (Participant.Id == LoggedInUser.Id)
            {
                await LoggedInUserIsParticipantChanged.InvokeAsync(false);
            }

            Participant.Id = null;
            Participant.Firstname = "";
            Participant.Lastname = "";
            Participant.Email = "";
            Participant.Invited = null;
            await TrackEntryService.SetParticipant(OrderItemId, Participant);

            Participant.Saving = false;
            _showRemoveWarning = false;
        }
    }
}
