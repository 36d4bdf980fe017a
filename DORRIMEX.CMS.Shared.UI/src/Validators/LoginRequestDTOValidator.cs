/*
 * Checks a LoginRequestDTO's email and password with FluentValidation, taking every error message
 * from an injected string localizer by resource key.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Validators
{
    public class LoginRequestDTOValidator : AbstractValidator<LoginRequestDTO>
    {
        private readonly IStringLocalizer<LoginRequestDTO> L;
        public LoginRequestDTOValidator(IStringLocalizer<LoginRequestDTO> localizer)
        {
            L = localizer;

            // Localized strings are resolved into plain text while the rules are built, so the
            // culture current at construction sets the message language.
            RuleFor(r => r.Email)
                .NotEmpty().WithMessage(L["EmailMissing"])
                .EmailAddress().WithMessage(L["EmailNotValid"])
                .MaximumLength(100).WithMessage(L["EmailLength"]);
            // Password needs only presence and at least 8 characters, with no upper limit.
            RuleFor(r => r.Password).
                NotEmpty().WithMessage(L["PasswordMissing"])
                .MinimumLength(8).WithMessage(L["PasswordLength"]);

        }
    }
}
