/*
 * Code-behind for an order management component that loads an order's management data using an id
 * read from the page URL, then lets the user invite event participants. An invite is sent only
 * when no already-invited participant in any slot of the event shares the same email.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System.Web;

namespace DORRIMEX.CMS.Module.TrackEntry.Components;

public partial class _OrderManage
{
    [Inject] private IStringLocalizer<_OrderManage> L { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private ITrackEntryService TrackEntryService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }

    /// <summary>
    /// Starts true so a loading state shows before the first fetch finishes, and turns false even
    /// when no id is found.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null when the query string has no parsable id.
    /// </summary>
    private OrderManageDTO _orderInfo;

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var uri = new Uri(NavManager.Uri);
        // Lowercasing the whole query lets the "id" key match in any case, so "?ID=..." still
        // works.
        var query = HttpUtility.ParseQueryString(uri.Query.ToLower());
        if (Guid.TryParse(query.Get("id"), out var id))
        {
            _orderInfo = await TrackEntryService.GetOrderManage(id);
        }
        _loading = false;
    }

    private async Task OnInviteParticipant(EventManageDTO eventInfo, EventManageDTO.ParticipantDTO participant)
    {
        //Check that this email address hasn't already been invited to a different activity
        var invited = false;
        foreach(var slot in eventInfo.Groups.SelectMany(a => a.Slots))
        {
            if(slot.MainParticipant.Invited.HasValue)
            {
                // Emails are lowercased and trimmed before comparing, and two null emails count as
                // equal.
                if (slot.MainParticipant.Email?.ToLower()?.Trim() == participant.Email?.ToLower()?.Trim())
                {
                    invited = true;
                    break;
                }
            }

            foreach (var ap in slot.AdditionalParticipants)
            {
                if (ap.Invited.HasValue)
                {                
                    if (ap.Email?.ToLower()?.Trim() == participant.Email?.ToLower()?.Trim())
                    {
                        invited = true;
                        // This break leaves only the inner loop, so the outer scan goes on, but
                        // the flag stays true.
                        break;
                    }
                }
            }
        }
        if (invited)
        {
            ToastService.ShowToast("This email address has already been invited on a different booking for this event, one person can only be assigned to one activity.", ToastLevel.Warning, 10, false);
        }
        else
        {
            // OrderItemId must have a value, or .Value throws. A result of 0 means success, and
            // any other value leaves Invited unset.
            var result = await TrackEntryService.SetParticipant(participant.OrderItemId.Value, participant);
            if (result != 0)
            {
                ToastService.ShowToast("Error when trying to invite this participant. Please try again or contact support", ToastLevel.Error, 2, false);
            }
            else
            {
                // Setting Invited here means later duplicate checks in this component count this
                // participant as invited.
                participant.Invited = DateTime.UtcNow;
            }
        }


    }
}
