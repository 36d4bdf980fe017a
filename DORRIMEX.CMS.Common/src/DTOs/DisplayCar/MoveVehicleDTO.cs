namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents request to move a vehicle to another group (admin function only)
    /// </summary>
    public class MoveVehicleDTO
    {
        /// <summary>
        /// The vehicle identifier
        /// </summary>
        public Guid VehicleId { get; set; }

        /// <summary>
        /// The groip identifier
        /// </summary>
        public Guid GroupId { get; set; }
    }
}
