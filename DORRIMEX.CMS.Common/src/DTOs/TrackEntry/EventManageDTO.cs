/*
 * Models one event for management as a tree. The event holds groups, each group holds slots, and
 * each slot holds a main participant, additional participants and optional extras as
 * ProductVariantDTO items. Every list is nullable, so code walking the tree must handle a missing
 * level.
 */
using DORRIMEX.CMS.Common.DTOs.Common;
using DORRIMEX.CMS.Common.DTOs.Product;

namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

public class EventManageDTO
{
    public Guid EventId { get; set; }
    public string? EventName { get; set; }
    public string? EventDate { get; set; }
    public string? VenueName { get; set; }
    public List<GroupDTO>? Groups { get; set; }
    public bool LoggedInUserIsParticipant { get; set; }

    public class GroupDTO
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public List<SlotDTO>? Slots { get; set; }
    }

    /// <summary>
    /// This nested SlotDTO and the nested ParticipantDTO below share their names with top-level
    /// TrackEntry types. Inside this class, unqualified names bind to the nested types; outside it,
    /// they need the EventManageDTO prefix.
    /// </summary>
    public class SlotDTO
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public string? Product { get; set; }
        public int? MakeId { get; set; }
        public string? Model { get; set; }
        public ParticipantDTO? MainParticipant { get; set; }
        public List<ParticipantDTO>? AdditionalParticipants { get; set; }
        public List<ProductVariantDTO>? OptionalExtras { get; set; }
    }

    public class ParticipantDTO
    {
        public int SlotId { get; set; }
        public Guid GroupId { get; set; }
        public Guid? Id { get; set; }
        public string? Firstname { get; set; }
        public string? Lastname { get; set; }
        public string? Email { get; set; }
        public DateTime? CheckedIn { get; set; }
        public string? Product { get; set; }
        public DateTime? Invited { get; set; }
        public bool Saving { get; set; }
        public Guid? OrderItemId { get; set; }
        public string? MedicalInfo { get; set; }
        public string? DietaryInfo { get; set; }
    }
}
