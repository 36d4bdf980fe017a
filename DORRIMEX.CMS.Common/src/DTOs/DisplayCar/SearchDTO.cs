namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents information for performing a grou or club search (admin function)
    /// </summary>
    public class SearchDTO
    {
        /// <summary>
        /// The customer/owner first name
        /// </summary>
        public string? FirstName { get; set; }

        /// <summary>
        /// The customer/owner surname
        /// </summary>
        public string? Surname { get; set; }

        /// <summary>
        /// The vehicle registration
        /// </summary>
        public string? Registration { get; set; }
    }
}
