using System.ComponentModel.DataAnnotations;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a club
    /// </summary>
    public class ClubDTO
    {
        /// <summary>
        /// Represents a display car event for a club
        /// </summary>
        public class GroupEntryDTO
        {
            /// <summary>
            /// The event identifier
            /// </summary>
            public Guid EventId { get; set; }

            /// <summary>
            /// The event name
            /// </summary>
            public string? EventName { get; set; }

            /// <summary>
            /// The event date
            /// </summary>
            public string? EventDate { get; set; }

            /// <summary>
            /// The club entry code
            /// </summary>
            public int? ClubCode { get; set; }

            /// <summary>
            /// The entry status
            /// </summary>
            public eEntryStatus Status { get; set; }

            /// <summary>
            /// The rejected reason
            /// </summary>
            public string? RejectedReason { get; set; }

            /// <summary>
            /// The group identifier
            /// </summary>
            public Guid? GroupId { get; set; }

            /// <summary>
            /// Vehicle allocation for this club
            /// </summary>
            public List<GroupDayDTO>? Days { get; set; }

            /// <summary>
            /// The URL for the page to apply for this day
            /// </summary>
            public string? ApplyUrl { get; set; }

            /// <summary>
            /// The URL for managing this club
            /// </summary>
            public string? ManageUrl { get; set; }
        }

        /// <summary>
        /// The clubs ID
        /// </summary>
        public Guid PublicId { get; set; }

        /// <summary>
        /// The club name
        /// </summary>
        [Required()]
        public string? Name { get; set; }

        /// <summary>
        /// The clubs website
        /// </summary>
        [DataType(DataType.Url)]
        [StringLength(200)]
        public string? Website { get; set; }

        /// <summary>
        /// The clubs facebook URL
        /// </summary>
        [StringLength(200)]
        public string? Facebook { get; set; }

        /// <summary>
        /// The clubs banner image URL
        /// </summary>
        [DataType(DataType.Url)]
        [StringLength(1024)]
        public string? BannerUrl { get; set; }

        /// <summary>
        /// A description about the club
        /// </summary>
        [StringLength(1024)]
        public string? Description { get; set; }

        /// <summary>
        /// List of administrator members
        /// </summary>
        public List<ClubMemberDTO>? Admins { get; set; }

        /// <summary>
        /// List of members
        /// </summary>
        public List<ClubMemberDTO>? Members { get; set; }

        /// <summary>
        /// The entry status for this club
        /// </summary>
        public GroupEntryDTO? GroupEntry => EventGroups?.FirstOrDefault();

        /// <summary>
        /// List of one or more <see cref="GroupEntryDTO"/>, useful for say a car club having more
        /// than one entry to a multi-day event.
        /// </summary>
        public List<GroupEntryDTO>? EventGroups { get; set; }
    }
}
