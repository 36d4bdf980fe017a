namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a search result (admin function)
    /// </summary>
    public class SearchResultDTO
    {
        /// <summary>
        /// The vehicle owner first name
        /// </summary>
        public string? FirstName { get; set; }

        /// <summary>
        /// The vehicle owner last name
        /// </summary>
        public string? LastName { get; set; }

        /// <summary>
        /// The name of the matching event
        /// </summary>
        public string? EventName { get; set; }

        /// <summary>
        /// The name of the matching group
        /// </summary>
        public string? GroupName { get; set; }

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
    }
}
