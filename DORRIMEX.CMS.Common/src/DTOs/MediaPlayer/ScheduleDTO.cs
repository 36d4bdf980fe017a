namespace DORRIMEX.CMS.Common.DTOs.MediaPlayer
{
    /// <summary>
    /// Represents a schedule published to a device
    /// </summary>
    public class ScheduleDTO
    {
        /// <summary>
        /// The schedule identifier
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The playlist start time
        /// </summary>
        public TimeSpan? Start { get; set; }

        /// <summary>
        /// The playlist end time
        /// </summary>
        public TimeSpan? End { get; set; }

        /// <summary>
        /// The playlist details
        /// </summary>
        public PlaylistDTO? Playlist { get; set; }
    }
}
