using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents an entry question, typically used when it is not possible to organise the information using
    /// display car events.
    /// </summary>
    public class QuestionDTO
    {
        /// <summary>
        /// The question identifier
        /// </summary>
        public Guid QuestionId { get; set; }

        /// <summary>
        /// The question text
        /// </summary>
        public string? Text { get; set; }

        /// <summary>
        /// The question type expected on an answer
        /// </summary>
        public eQuestionType Type { get; set; }
    }
}
