namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents display car event information
    /// </summary>
    public class EventInfoDTO
    {
        /// <summary>
        /// The event name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The event venue
        /// </summary>
        public string? Venue { get; set; }

        /// <summary>
        /// The event circuit layout
        /// </summary>
        public string? CircuitLayout { get; set; }

        /// <summary>
        /// The calendar event URL
        /// </summary>
        public string? CalendarUrl { get; set; }

        /// <summary>
        /// The event/day date
        /// </summary>
        public string? Date { get; set; }

        /// <summary>
        /// The event first date
        /// </summary>
        public DateTime FirstDate { get; set; }

        /// <summary>
        /// The event last date
        /// </summary>
        public DateTime LastDate { get; set; }

        /// <summary>
        /// The event image
        /// </summary>
        public string? ImageUrl { get; set; }
    }
}
