namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a speical offer that can be applied when a customer purchases one or more admission tickets in the same session
    /// </summary>
    public class SpecialOfferDTO
    {
        /// <summary>
        /// Determines if this is an error object
        /// </summary>
        public bool Error { get; set; }

        /// <summary>
        /// The admission product
        /// </summary>
        public EventProductDTO AdmissionTicket { get; set; }

        /// <summary>
        /// The discount percentage
        /// </summary>
        public decimal? DiscountPercent { get; set; }
    }
}
