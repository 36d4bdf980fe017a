namespace DORRIMEX.CMS.Common.DTOs.MediaPlayer
{
    /// <summary>
    /// Represents a digital advertising device object that this CMS will communicate with
    /// </summary>
    public class DeviceDTO
    {
        /// <summary>
        /// The unique identifier for the device (saved to file on first instantiation)
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Determines if the device has been marked as adopted
        /// </summary>
        public bool Adopted { get; set; }

        /// <summary>
        /// The currently published schedule
        /// </summary>
        public ScheduleDTO? Schedule { get; set; }
    }
}
