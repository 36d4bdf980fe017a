/*
 * Requires an answer of at most 500 characters only for questions flagged Mandatory, so an
 * optional answer is never checked, not even for length.
 */
using DORRIMEX.CMS.Common.DTOs.Questionnaire;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators;

public class QuestionValidator : AbstractValidator<QuestionDTO>
{
    public QuestionValidator()
    {
        When(r => r.Mandatory, () =>
            {
                RuleFor(r => r.Answer)
                    .NotEmpty().WithMessage(r => $"Please answer \"{r.Question}\" it is mandatory")
                    .MaximumLength(500).WithMessage(r => $"The maximum length is 500");
            });
        
    }
}
