using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a display car event product
    /// </summary>
    public class EventProductDTO : ProductVariantDTO
    {
        /// <summary>
        /// The vehicle identifier
        /// </summary>
        public Guid VehicleId { get; set; }

        /// <summary>
        /// The entry status
        /// </summary>
        public eEntryStatus Status { get; set; }

        /// <summary>
        /// The event name
        /// </summary>
        public string? EventName { get; set; }

        /// <summary>
        /// The day name
        /// </summary>
        public string? DayName { get; set; }

        /// <summary>
        /// The URL to the list of events for clubs
        /// </summary>
        public string? ApplyPageUrl { get; set; }

        /// <summary>
        /// The URL to the page with a list of events and days
        /// </summary>
        public string? CalendarPageUrl { get; set; }

        /// <summary>
        /// The group name
        /// </summary>
        public string? GroupName { get; set; }

        /// <summary>
        /// The validity start date
        /// </summary>
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// The validity end date
        /// </summary>
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// List of associated answers
        /// </summary>
        public List<AnswerDTO>? Answers { get; set; }

        /// <summary>
        /// The formatted currency string for <see cref="UnitPriceIncVat"/>
        /// </summary>
        public string? UnitPriceIncVatFormatted => CurrencyFormatter.ToFormattedCurrencyString(UnitPriceIncVat, CurrencyCode, 2);
    }
}
