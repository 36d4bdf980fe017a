/*
 * Gathers one participant's check-in data. It holds event and group labels as preformatted
 * strings, personal and contact details with an address, medical, dietary and licence information,
 * confirmation flags, a next-of-kin record and free-text lines. The nullable bool flags have three
 * states, so an unanswered question stays distinct from false. CheckedIn stays null until a time
 * is recorded.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;

namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

public class CheckInParticipantDTO
{
    public int GroupId { get; set; }
    public string? EventName { get; set; }
    public string? EventVenue { get; set; }
    public string? EventDate { get; set; }
    public string? GroupName { get; set; }
    public string? Firstname { get; set; }
    public string? Surname { get; set; }
    public DateOnly? DateOfBirth { get; set; }
    public string? PhoneNumber { get; set; }
    public string? Email { get; set; }
    public AddressDTO? Address { get; set; }
    public string? PassportNumber { get; set; }
    public string? DietaryInformation { get; set; }
    public string? MedialInformation { get; set; }
    public bool? HoldRaceLicence { get; set; }
    public string? RaceLicenceDetails { get; set; }
    public bool? LicenceConfirmed { get; set; }
    public bool? HeightConfirmed { get; set; }
    public bool? WeightConfirmed { get; set; }
    public string? AdditionalDetails { get; set; }
    public NextOfKinDTO? NextOfKin { get; set; }
    public string? Text1 { get; set; }
    public string? Text2 { get; set; }
    public string? ParticipantTitle { get; set; }
    public string? VehicleTitle { get; set; }
    public bool AgreededToDeclartion { get; set; }
    public DateTime? CheckedIn { get; set; }
    public string? LoggedInEmail { get; set; }
    public List<string>? Lines { get; set; }

    /// <summary>
    /// Next-of-kin record with its own Guid Id and its own AddressDTO property, apart from the
    /// participant's Address.
    /// </summary>
    public class NextOfKinDTO
    {
        public Guid Id { get; set; }
        public string? Firstname { get; set; }
        public string? Surname { get; set; }
        public string? PhoneNumber { get; set; }
        public AddressDTO? Address { get; set; }
        public string? Relationship { get; set; }
    }
}
