namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a registration when searching using one or more <see cref="SearchDTO"/>
    /// </summary>
    public class RegistrationDTO
    {
        /// <summary>
        /// The group identifier
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// Customer details
        /// </summary>
        public CustomerDTO Customer { get; set; }

        /// <summary>
        /// Vehicle details
        /// </summary>
        public DisplayVehicleDTO Vehicle { get; set; }

        /// <summary>
        /// List of vehincle packages
        /// </summary>
        public List<PackageDTO> Packages { get; set; }
    }
}
