using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents an answer to a question (see <see cref="QuestionDTO"/> when applying for a Display Car space
    /// </summary>
    public class AnswerDTO
    {
        /// <summary>
        /// The question identifier that this answer is for
        /// </summary>
        public Guid QuestionId { get; set; }

        /// <summary>
        /// The text of the answer to the question
        /// </summary>
        public string? Text { get; set; }
    }
}
