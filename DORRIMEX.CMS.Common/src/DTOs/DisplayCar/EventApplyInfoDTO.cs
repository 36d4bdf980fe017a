namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Provides information for an event entery page
    /// </summary>
    public class EventApplyInfoDTO
    {
        /// <summary>
        /// List of vehicles
        /// </summary>
        public List<DisplayVehicleDTO> Vehicles { get; set; } = null!;

        /// <summary>
        /// List of questions
        /// </summary>
        public List<QuestionDTO> Questions { get; set; } = null!;
    }
}
