/*
 * Roots a track-entry order group: its order ids, company and coordinator contacts, the logged-in
 * user, events, vehicle makes and questionnaire questions.
 */
using DORRIMEX.CMS.Common.DTOs.Questionnaire;

namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

public class OrderManageDTO
{
    public Guid OrderGroupId { get; set; }
    public List<int>? OrderIds { get; set; }
    public string? CompanyName { get; set; }
    public string? EventCoordName { get; set; }
    public string? EventCoordNumber { get; set; }
    public string? EventCoordEmail { get; set; }
    /// <summary>
    /// Uses the nested EventManageDTO.ParticipantDTO, not the top-level TrackEntry ParticipantDTO.
    /// </summary>
    public EventManageDTO.ParticipantDTO? LoggedInUser { get; set; }
    public List<EventManageDTO>? Events { get; set; }
    public List<VehicleMakeDTO>? VehicleMakes { get; set; }
    public List<QuestionDTO>? Questions { get; set; }

    public class VehicleMakeDTO
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
