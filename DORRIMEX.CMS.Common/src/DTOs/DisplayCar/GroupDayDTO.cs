namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents allocations to a display car group for an event day
    /// </summary>
    public class GroupDayDTO
    {
        /// <summary>
        /// The day identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// List of event product identifiers
        /// </summary>
        public List<Guid>? EventProducts { get; set; }

        /// <summary>
        /// The event product name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The number of allocations
        /// </summary>
        public int? Allocation { get; set; }

        /// <summary>
        /// The number of approved entries
        /// </summary>
        public int Approved { get; set; }

        /// <summary>
        /// The event date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The number of available slots
        /// </summary>
        public int Available => Allocation.GetValueOrDefault() - Approved;
    }
}
