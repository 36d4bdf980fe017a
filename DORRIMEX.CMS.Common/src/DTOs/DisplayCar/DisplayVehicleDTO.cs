using System.ComponentModel.DataAnnotations;
namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a display vehicle/customer vehicle
    /// </summary>
    public class DisplayVehicleDTO
    {
        /// <summary>
        /// The vehicle identifier
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// The vehicle registration
        /// </summary>
        public string? Registration { get; set; }

        /// <summary>
        /// The vehicle make
        /// </summary>
        [Required(ErrorMessage = "You must enter the make of the vehicle")]
        public string? Make { get; set; }

        /// <summary>
        /// The vehicle model
        /// </summary>
        [Required(ErrorMessage = "You must enter the model of vehicle")]
        public string? Model { get; set; }

        /// <summary>
        /// The vehicle image cache identifier
        /// </summary>
        public long? ImageCacheId { get; set; }

        /// <summary>
        /// The vehicle image URL
        /// </summary>
        public string? ImageUrl { get; set; }

        /// <summary>
        /// The vehicle thumbnail URL
        /// </summary>
        public string? ThumbnailUrl { get; set; }

        /// <summary>
        /// The vehicle additional information
        /// </summary>
        public string? AdditionalInfo { get; set; }

        /// <summary>
        /// List of assighed event products (used when admins assign vehicles to event days)
        /// </summary>
        public List<EventProductDTO>? AssignedEventProducts { get; set; }

        /// <summary>
        /// Any errors
        /// </summary>
        public string? Error { get; set; }
    }
}
