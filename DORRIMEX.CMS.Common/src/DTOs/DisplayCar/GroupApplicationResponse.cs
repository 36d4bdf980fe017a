namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a display group application response (deprecated)
    /// </summary>
    public class GroupApplicationResponse
    {
        /// <summary>
        /// The group identifier
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// Informs if the application was approved
        /// </summary>
        public bool Approved { get; set; }

        /// <summary>
        /// The rejected reason
        /// </summary>
        public string? RejectedReason { get; set; }
    }
}
