namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    /// Represents information for a reservation request, requesting information to be sent to
    /// an interested person.
    /// </summary>
    public class ReservationRequestDTO
    {
        /// <summary>
        /// The product item identifier
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// The name of the interested party
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The email of the interested party
        /// </summary>
        public string? Email { get; set; }

        /// <summary>
        /// The mobile number of the interested party
        /// </summary>
        public string? Mobile { get; set; }

        /// <summary>
        /// The reservation note
        /// </summary>
        public string? Note { get; set; }
    }
}
