namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents an event setting (considered global and applied once per event)
    /// </summary>
    public class EventSettingsDTO
    {
        /// <summary>
        /// Vehicle must supply an image
        /// </summary>
        public bool RequiresImage { get; set; }

        /// <summary>
        /// Applications must be reviewed by an admin before approving
        /// </summary>
        public bool RequiresApproval { get; set; }

        /// <summary>
        /// The admission discount percentage
        /// </summary>
        public decimal AdmissionDiscountPercent { get; set; }

        /// <summary>
        /// Hide this event from calendar requests
        /// </summary>
        public bool IsHiddenFromCalendar { get; set; }

        /// <summary>
        /// Show only individuals in calendar requests
        /// </summary>
        public bool ShowOnlyIndividuals { get; set; }

        /// <summary>
        /// Represents the season ticket promo code
        /// </summary>
        public string? SeasonPassPromoCode { get; set; }

        /// <summary>
        /// The default print at home layout (if not specified in the event products)
        /// </summary>
        public int PrintAtHomeLayoutId { get; set; }

        /// <summary>
        /// The email template to send (deprecated as this doesn't work with authorisation)
        /// </summary>
        public string? TicketEmailContent { get; set; }
    }
}
