namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    ///   Represents an available date and its validity for a product.
    /// </summary>
    public class ProductDateRangeDTO
    {
        /// <summary>
        /// The name to display for the day (e.g. "Friday"). For a single day only event,
        /// this can be left blank. 
        /// </summary>
        public string? DayName { get; set; }

        /// <summary>
        ///   The UTC calendar date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Specifies if the day is private and can only be sold to admins (DORRIMEX)
        /// </summary>
        public bool IsDayPrivate { get; set; }

        /// <summary>
        ///   Indicates if a specific product is valid for the day
        ///   (<see cref="ProductsDTO.ValidOn"/>).
        /// </summary>
        public bool IsValidForDay { get; set; }

        /// <summary>
        /// Determines if this day is valid
        /// </summary>
        public bool IsValid => !IsDayPrivate && IsValidForDay;
    }
}
