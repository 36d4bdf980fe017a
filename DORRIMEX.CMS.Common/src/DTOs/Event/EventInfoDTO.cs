using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Event
{
    /// <summary>
    /// Represents information about an event
    /// </summary>
    public class EventInfoDTO
    {
        /// <summary>
        /// The venue information
        /// </summary>
        public class VenueDetails
        {
            /// <summary>
            /// The venue identifier
            /// </summary>
            public string? Id { get; set; }

            /// <summary>
            /// The venue's full delepry name (small/med/large is added by the response builder)
            /// </summary>
            public string? FullName { get; set; }
        }

        /// <summary>
        /// The event identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The event date in search friendly YYYY-MM-DD format
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The event display name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The events details
        /// </summary>
        public VenueDetails? Venue { get; set; }

        /// <summary>
        /// The event circuit layout that is passed off into the venue name
        /// </summary>
        public string? CircuitLayout { get; set; }

        /// <summary>
        /// The event type
        /// </summary>
        public eEventType Type { get; set; }

        /// <summary>
        /// The event sub classification
        /// </summary>
        public eEventClassification? SubClassification { get; set; }

        /// <summary>
        /// The events more information URL
        /// </summary>
        public string? MoreInfoUrl { get; set; }

        /// <summary>
        /// The minimum starting price (ex VAT) for this event
        /// </summary>
        public decimal? MinUnitPriceIncVat { get; set; }

        /// <summary>
        /// The maximum price (ex VAT) for an event
        /// </summary>
        public decimal? MaxUnitPriceIncVat { get; set; }

        /// <summary>
        /// The event currency code
        /// </summary>
        public string? CurrencyCode { get; set; }

        /// <summary>
        /// Venue name with the circuit layout in brackets, e.g. FullName "Main" and CircuitLayout
        /// "GP" give "Main (GP)". A null Venue leaves the name part empty, giving " (GP)".
        /// A null CircuitLayout gives "Main ()".
        /// </summary>
        public string? VenueCircuitLayout => Venue?.FullName + " (" + CircuitLayout + ")";
    }
}
