namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Layout specific question and answer display
    /// </summary>
    public class QuestionAndAnswer
    {
        /// <summary>
        /// The question text
        /// </summary>
        public string? Question { get; set; }

        /// <summary>
        /// The answer text
        /// </summary>
        public string? Answer { get; set; }
    }
}
