using System.ComponentModel.DataAnnotations;

namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

/// <summary>
/// Entry form input; the Required attributes enforce names, make and model.
/// </summary>
public class ParticipantDTO
{
    [Required]
    public string? Firstname { get; set; } = null;

    [Required]
    public string? Surname { get; set; } = null;

    /// <summary>
    /// Required has no effect on a non-nullable int; ParticipantValidator refuses a MakeId of 0.
    /// </summary>
    [Required]
    public int MakeId { get; set; }

    [Required]
    public string? Model { get; set; } = null;

    public string? MakeName { get; set; } = null;
    public string? ParticipantTitle { get; set; } = null;
    public string? VehicleTitle { get; set; } = null;
}
