using DORRIMEX.CMS.Common.DTOs.Consumer;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators;

/// <summary>
/// Validates an address DTO. Line1 and Postcode must not be empty, and Line1, Line2, Town, County
/// and Postcode are each limited to 100 characters.
/// </summary>
public class AddressValidator : AbstractValidator<AddressDTO> {
    public AddressValidator() {
        // Each WithMessage applies only to the rule just before it, so the first message is for
        // NotEmpty and the second is for MaximumLength.
        RuleFor(r => r.Line1).NotEmpty().WithMessage(string.Format("You must enter the line 1 of your address")).MaximumLength(100).WithMessage(string.Format("Line 1 cannot be longer than {0} characters", 100));
        RuleFor(r => r.Line2).MaximumLength(100).WithMessage(string.Format("Line 2 cannot be longer than {0} characters", 100));
        RuleFor(r => r.Town).MaximumLength(100).WithMessage(string.Format("Town cannot be longer than {0} characters", 50));
        RuleFor(r => r.County).MaximumLength(100).WithMessage(string.Format("County cannot be longer than {0} characters", 50));
        RuleFor(r => r.Postcode).NotEmpty().WithMessage(string.Format("You must enter the postcode of your address")).MaximumLength(100).WithMessage(string.Format("Postcode cannot be longer than {0} characters", 50));
    }
}
