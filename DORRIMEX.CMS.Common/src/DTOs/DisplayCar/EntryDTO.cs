namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a display car entry (one or more)
    /// </summary>
    public class EntryDTO
    {
        /// <summary>
        /// The owner of the entry (their name)
        /// </summary>
        public string? Owner { get; set; }

        /// <summary>
        /// The owner identifier
        /// </summary>
        public Guid OwnerId { get; set; }

        /// <summary>
        /// The event product identifier
        /// </summary>
        public Guid EventProductId { get; set; }

        /// <summary>
        /// The event package chosen or null
        /// </summary>
        public string? Package { get; set; }

        /// <summary>
        /// The entry status
        /// </summary>
        public string? Status { get; set; }

        /// <summary>
        /// The vehicle
        /// </summary>
        public DisplayVehicleDTO? Vehicle { get; set; }
    }
}
