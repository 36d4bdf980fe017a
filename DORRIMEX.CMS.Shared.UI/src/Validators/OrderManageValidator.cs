/*
 * Validates each question of an order form with the question validator.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators;

public class OrderManageValidator : AbstractValidator<OrderManageDTO>
{
    public OrderManageValidator()
    {

        // A null Questions list compares false here, so it is skipped.
        When(r => r.Questions?.Count > 0, () =>
        {
            RuleForEach(r => r.Questions)
                .SetValidator(new QuestionValidator());
        });
    }
}
