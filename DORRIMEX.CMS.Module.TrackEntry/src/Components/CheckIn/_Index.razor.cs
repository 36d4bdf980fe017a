/*
 * Loads a check-in participant using the page's "id" query value and saves it back when check-in
 * is clicked. OnInitializedAsync parses the id, fetches the participant, and creates the
 * EditContext only when one is returned. OnClickCheckIn validates through the FluentValidation
 * component before saving under the stored id.
 */
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using System.Web;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.FluentValidation;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Module.TrackEntry.Widgets;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.CheckIn {
    public partial class _Index {
        bool _checkingin = false;
        Guid? _orderItemId;
        CheckInParticipantDTO _participant;
        string _inviteEmail;
        EditContext _editContext;
        FluentValidationValidator _fluentValidationValidator;
        bool _loading = true;
        [Inject]
        IStringLocalizer<_CheckIn> L { get; set; }
        [Inject]
        IToastService ToastService { get; set; }

        [Inject]
        ITrackEntryService TrackEntryService { get; set; }

        protected override async Task OnInitializedAsync() {
            _loading = true;
            var uri = new Uri(NavManager.Uri);
            // The whole query is lowercased, so the key matches in any case; for example, "?ID=…"
            // still yields the id.
            var query = HttpUtility.ParseQueryString(uri.Query.ToLower());
            var id = query.Get("id");
            Guid idResult;
            // If the id is missing or not a Guid, the participant and EditContext stay null.
            if (Guid.TryParse(id, out idResult)) {
                _orderItemId = idResult;
                _participant = await this.TrackEntryService.GetCheckInParticipant(idResult);
                if (_participant is not null) {
                    _editContext = new EditContext(_participant);
                    _inviteEmail = _participant.Email;
                }
            }
            _loading = false;

        }        
        async Task OnClickCheckIn() {


            if (await _fluentValidationValidator.ValidateAsync() == false) {
                return;
            }
            // Ignores clicks while a save is in progress; the flag is cleared after the save
            // returns.
            if (_checkingin) return;
            _checkingin = true;
            await this.TrackEntryService.SaveCheckInParticipant(_orderItemId.Value, _participant);
            _checkingin = false;

        }
     
        [Inject]
        NavigationManager NavManager { get; set; }


    }
}
