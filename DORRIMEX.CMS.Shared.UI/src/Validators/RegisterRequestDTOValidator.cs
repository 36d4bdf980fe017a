/*
 * Validates a registration request with localized messages: names, email, password and contact
 * number, an account lookup that rejects an email already in use, a date of birth when the request
 * marks it mandatory, the address through a nested validator, and a passport number for addresses
 * in Spain.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Validators;

public class RegisterRequestDTOValidator : AbstractValidator<RegisterRequestDTO>
{

    private readonly IAccountService _accountService;
    /// <summary>
    /// The same localizer is handed to the address validator, so both read their message keys from
    /// one resource set.
    /// </summary>
    private readonly IStringLocalizer<RegisterRequestDTOValidator> L;

    public RegisterRequestDTOValidator(IAccountService accountService, IStringLocalizer<RegisterRequestDTOValidator> localizer)
    {
        _accountService = accountService;
        L = localizer;

        RuleFor(r => r.FirstName)
            .NotEmpty().WithMessage(L["FirstNameMissing"])
            .MaximumLength(50).WithMessage(L["FirstNameLength"]);

        RuleFor(r => r.Surname)
            .NotEmpty().WithMessage(L["LastNameMissing"])
            .MaximumLength(50).WithMessage(L["LastNameLength"]);

        // MustAsync makes this validator asynchronous, so FluentValidation requires it to be run
        // with ValidateAsync.
        RuleFor(r => r.Email)
            .NotEmpty().WithMessage(L["EmailMissing"])
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible).WithMessage(L["EmailNotValid"])
            .MaximumLength(100).WithMessage(L["EmailLength"])
            .MustAsync(async (e, cancellation) => !await _accountService.AccountAddressUsed(e)).WithMessage(L["EmailAlreadyUsed"]);

        RuleFor(r => r.Password)
            .NotEmpty().WithMessage(L["PasswordMissing"])
            .MinimumLength(8).WithMessage(L["PasswordLength"]);

        RuleFor(r => r.ContactNumber)
            .NotEmpty().WithMessage(L["ContactNumber"])
            .MaximumLength(20).WithMessage(L["ContactNumberLength"]);

        // The request itself carries the DoBMandatory flag, so the same validator serves forms
        // that do and do not ask for a date of birth.
        When(r => r.DoBMandatory, () =>
            {
                RuleFor(r => r.DateOfBirth)
                    .NotNull().WithMessage(L["DateOfBirthMissing"]);
            });

        // FluentValidation skips a child validator when the property is null, so a missing Address
        // raises no error from this rule.
        RuleFor(r => r.Address)
            .SetValidator(new RegisterAddressValidator(localizer));

        // The null-conditional chain makes a missing address or country compare unequal, so the
        // passport rules are skipped.
        When(r => r.Address?.Country?.ISO3 == "ESP", () =>
            {
                RuleFor(r => r.PassportNumber)
                    .NotEmpty().WithMessage(L["PassportNumberMissing"])
                    .MaximumLength(20).WithMessage(L["PassportNumberLength"]);
            });
    }
}

/// <summary>
/// Only the first line, postcode and country are required; the other lines, town and county only
/// have length caps.
/// </summary>
public class RegisterAddressValidator : AbstractValidator<AddressDTO>
{

    private readonly IStringLocalizer<RegisterRequestDTOValidator> L;

    public RegisterAddressValidator(IStringLocalizer<RegisterRequestDTOValidator> localizer)
    {
        L = localizer;

        RuleFor(a => a.Line1)
            .NotEmpty().WithMessage(L["Line1Missing"])
            .MaximumLength(100).WithMessage(L["Line1Length"]);

        RuleFor(r => r.Line2)
            .MaximumLength(100).WithMessage(L["Line2Length"]);

        RuleFor(r => r.Town)
            .MaximumLength(50).WithMessage(L["TownLength"]);

        RuleFor(r => r.County)
            .MaximumLength(50).WithMessage(L["CountyLength"]);

        RuleFor(r => r.Postcode)
            .NotEmpty().WithMessage(L["PostcodeMissing"])
            .MaximumLength(50).WithMessage(L["PostcodeLength"]);

        RuleFor(r => r.Country)
            .NotNull().WithMessage(L["CountryMissing"]);
    }
}
