/*
 * Holds the chosen club and presets it during initialization from a `clubid` query-string value,
 * matched case-insensitively against each club's `PublicId`. A missing or unmatched id leaves
 * `_club` null, so the list is shown instead.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using DORRIMEX.CMS.Common.DTOs;
using Microsoft.AspNetCore.Components;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using System.Web;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Specialized;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public partial class _ClubAdminList{
    private ClubDTO _club;

    [Parameter]
    public List<ClubDTO> Clubs { get; set; }

    protected override void OnInitialized()
    {
        var uri = new Uri(NavManager.Uri);
        // Lowercasing the whole query before parsing makes both the key name and its value
        // case-insensitive.
        NameValueCollection query = HttpUtility.ParseQueryString(uri.Query.ToLower());
        
        var clubId = query.Get("clubid");
        
        if(!string.IsNullOrEmpty(clubId))
        {
            _club = Clubs.FirstOrDefault(a=>a.PublicId.ToString().ToLower() ==  clubId.ToLower());
        }
    }

    void OnClickClub(ClubDTO club)
    {
        this._club = club;
    }

    void OnClubChange(ChangeEventArgs e)
    {
        _club = Clubs.FirstOrDefault(a=>a.PublicId.ToString() == e.Value.ToString());
    }
}
