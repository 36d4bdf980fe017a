using System.ComponentModel.DataAnnotations;
namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents parking for a display car entry
    /// </summary>
    public class ParkingCodeDTO
    {
        /// <summary>
        /// The group identifier
        /// </summary>
        [Required()]
        public Guid GroupId { get; set; }

        /// <summary>
        /// The parking code
        /// </summary>
        [Required()]
        public string? ParkingCode { get; set; }
    }
}
