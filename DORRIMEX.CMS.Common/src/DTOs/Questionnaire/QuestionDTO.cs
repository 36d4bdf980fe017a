/*
 * Carries one questionnaire question with its type, mandatory flag, display order, optional
 * choices and the answer held as a string.
 */
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Questionnaire;

public class QuestionDTO
{
    public Guid Id { get; set; }
    public string? Question { get; set; }
    public eQuestionType Type { get; set; }
    public bool Mandatory { get; set; }
    public string? Answer { get; set; }
    public int Order { get; set; }
    public string? Size { get; set; }
    public List<string>? Options { get; set; }
}
