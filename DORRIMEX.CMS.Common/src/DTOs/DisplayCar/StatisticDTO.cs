namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a metric, for instance, the total number of accepted/completed entries
    /// </summary>
    public class StatisticDTO
    {
        /// <summary>
        /// The metric name
        /// </summary>
        public string? Metric { get; set; }

        /// <summary>
        /// The metric value
        /// </summary>
        public int Value { get; set; }
    }
}
