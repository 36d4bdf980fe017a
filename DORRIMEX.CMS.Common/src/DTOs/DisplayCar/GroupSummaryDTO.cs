using System.ComponentModel.DataAnnotations;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a summary of allocated event days for either a club or an individual
    /// group. Typically used to display a landing page with the day entries.
    /// </summary>
    public class GroupSummaryDTO
    {
        /// <summary>
        /// The group identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The group name
        /// </summary>
        [Required()]
        [StringLength(200)]
        public string? Name { get; set; }

        /// <summary>
        /// Determines if this is a hidden group
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// The rejected reason
        /// </summary>
        public string? RejectedReason { get; set; }

        /// <summary>
        /// The parking code for cash (eg JD17)
        /// </summary>
        [StringLength(5)]
        public string? ParkingCode { get; set; }

        /// <summary>
        /// Determines if this is a club, or an individual
        /// </summary>
        public bool IsClub { get; set; }

        /// <summary>
        /// Approved packages
        /// </summary>
        public List<PackageDTO>? Approved { get; set; }

        /// <summary>
        /// Completed applications
        /// </summary>
        public List<PackageDTO>? Completed { get; set; }

        /// <summary>
        /// Totals for each event day
        /// </summary>
        public List<StatisticDTO>? Totals { get; set; }
    }
}
