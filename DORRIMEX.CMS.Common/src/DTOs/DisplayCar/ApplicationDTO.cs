namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    ///   The results of a <see cref="GroupDTO"/> application request
    /// </summary>
    public class ApplicationDTO
    {
        /// <summary>
        ///   The group identifier. Will be empty if the group couldn't
        ///   be found
        /// </summary>
        public Guid GroupID { get; set; }

        /// <summary>
        ///   Any additional information regarding the processed
        ///   application
        /// </summary>
        public string? MoreInformation { get; set; }

        /// <summary>
        /// Represents a list of vehicle applications
        /// </summary>
        public List<VehicleApplicationDTO>? VehicleApplications { get; set; }

        /// <summary>
        /// Informs if the application needs admin approval
        /// </summary>
        public bool RequiresApproval { get; set; }

        /// <summary>
        ///   Informs if the requested could be processed (regardless of
        ///   success)
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        ///   Information on any errors that might been occurred
        /// </summary>
        public string? Error { get; set; }
    }
}
