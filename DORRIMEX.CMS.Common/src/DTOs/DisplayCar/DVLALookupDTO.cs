namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents results from a DVLA lookup using the registration number
    /// </summary>
    public class DVLALookupDTO
    {
        /// <summary>
        /// Represents the type of vehicle that was looked up
        /// </summary>
        public enum eVehicleType
        {
            /// <summary>
            /// Car is the first member, value 0, so it is the default VehicleType for a new or
            /// unset lookup result.
            /// </summary>
            Car,
            /// <summary>
            /// Member order fixes the numeric values. Reordering or inserting members changes any
            /// value stored or sent as a number.
            /// </summary>
            Bike,
            HGV
        }

        /// <summary>
        /// The vehicle make
        /// </summary>
        public string? Make { get; set; }

        /// <summary>
        /// The vehicle model
        /// </summary>
        public string? Model { get; set; }

        /// <summary>
        /// The vehicles registration
        /// </summary>
        public string? Registration { get; set; }

        /// <summary>
        /// The vehicles engine capacity
        /// </summary>
        public string? EngineCapacity { get; set; }

        /// <summary>
        /// The vehicles year in manufacture
        /// </summary>
        public string? YearOfManufacture { get; set; }

        /// <summary>
        /// The vehicle type
        /// </summary>
        public eVehicleType VehicleType { get; set; }
    }
}
