namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a customer
    /// </summary>
    public class CustomerDTO
    {
        /// <summary>
        /// The customer public identifier
        /// </summary>
        public Guid PublicId { get; set; }

        /// <summary>
        /// The legacy identifier (DORRIMEX from CMS)
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// The customer title
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// The customer first name
        /// </summary>
        public string? FirstName { get; set; }

        /// <summary>
        /// The customer last name
        /// </summary>
        public string? Surname { get; set; }

        /// <summary>
        /// The customer name (FirstName + SurName)
        /// </summary>
        public string? Name => (FirstName + " " + Surname).Trim();

        /// <summary>
        /// The customer email address
        /// </summary>
        public string? EmailAddress { get; set; }

        /// <summary>
        /// The customer postcode
        /// </summary>
        public string? Postcode { get; set; }

        /// <summary>
        /// The customer phone number
        /// </summary>
        public string? PhoneNumber { get; set; }

        /// <summary>
        /// List of vehicles
        /// </summary>
        public List<DisplayVehicleDTO>? Vehicles { get; set; }
    }
}
