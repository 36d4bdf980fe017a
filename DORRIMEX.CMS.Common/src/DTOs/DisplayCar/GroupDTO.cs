using System.ComponentModel.DataAnnotations;
using DORRIMEX.CMS.Common.Enumerations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a display car group
    /// </summary>
    public class GroupDTO
    {
        /// <summary>
        /// The group identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The group (club) name
        /// </summary>
        [Required()]
        [StringLength(200)]
        public string? Name { get; set; }

        /// <summary>
        /// Hide the group from the club list
        /// </summary>
        [Required()]
        public bool IsHidden { get; set; }

        /// <summary>
        /// The club account, present when clubs apply for an entry
        /// </summary>
        public ClubDTO? Club { get; set; }

        /// <summary>
        /// The club code (parking clamp number)
        /// </summary>
        [Range(1, 9999)]
        public int? ClubCode { get; set; }

        /// <summary>
        /// The parking code (cash club codes)
        /// </summary>
        [StringLength(5)]
        public string? ParkingCode { get; set; }

        /// <summary>
        /// The date the entry was approved
        /// </summary>
        public DateTime? Approved { get; set; }

        /// <summary>
        /// The rejected reason
        /// </summary>
        [StringLength(200)]
        public string? RejectedReason { get; set; }

        /// <summary>
        /// Represents if the entry requires administrator approval
        /// </summary>
        public bool? RequiresApproval { get; set; }

        /// <summary>
        /// The discount percentage
        /// </summary>
        public decimal DiscountPct { get; set; }

        /// <summary>
        /// The event days and their allocation
        /// </summary>
        public List<GroupDayDTO>? Days { get; set; }

        /// <summary>
        /// The vehicle packages purchased
        /// </summary>
        public List<PackageDTO>? Packages { get; set; }

        /// <summary>
        /// Registration of all vehicles and occupants (admin search)
        /// </summary>
        public List<RegistrationDTO>? Registrations { get; set; }

        /// <summary>
        ///   Totals for each event day
        /// </summary>
        public List<StatisticDTO>? Totals { get; set; }

        /// <summary>
        /// Discount percent for admission tickets
        /// </summary>
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// Determines if this entry is approved
        /// </summary>
        [NotMapped()]
        public bool IsApproved
        {
            // Approval is derived only from whether an approval date is present; there is no
            // separate flag.
            get => Approved.HasValue;
            // Setting true stamps the current UTC time, replacing any earlier approval date, even
            // when the group was already approved. Setting false clears the date.
            set => Approved = value == false ? default(DateTime?) : DateTime.UtcNow;
        }
    }
}
