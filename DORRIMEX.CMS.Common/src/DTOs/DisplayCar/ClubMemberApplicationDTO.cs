using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents an application for a club member
    /// </summary>
    public class ClubMemberApplicationDTO
    {
        /// <summary>
        /// Represents the application information
        /// </summary>
        public class ApplicationInfoDTO
        {
            /// <summary>
            /// The vehicle day name
            /// </summary>
            public string? Day { get; set; }

            /// <summary>
            /// The entry status
            /// </summary>
            public eEntryStatus Status { get; set; }
        }

        /// <summary>
        /// The vehicle name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The vehicle make
        /// </summary>
        public string? Make { get; set; }

        /// <summary>
        /// The vehicle model
        /// </summary>
        public string? Model { get; set; }

        /// <summary>
        /// The vehicle registration
        /// </summary>
        public string? Registration { get; set; }

        /// <summary>
        /// The vehicle image URL
        /// </summary>
        public string? ImageUrl { get; set; }

        /// <summary>
        /// The vehicle applications
        /// </summary>
        public List<ApplicationInfoDTO>? Applications { get; set; }
    }
}
