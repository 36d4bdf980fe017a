/*
 * Defines the FluentValidation rules for a participant check-in form: the constructor registers
 * every rule once, and validating an instance runs them all and collects each failing message.
 * Top-level name, contact and date fields are required and length-capped. The address and
 * next-of-kin blocks are checked only inside When conditions, so nested property reads never run
 * on a null parent.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators
{
    public class CheckInParticipantValidator : AbstractValidator<CheckInParticipantDTO>
    {
        public CheckInParticipantValidator()
        {
            // NotEmpty rejects null, empty and whitespace-only text, and each WithMessage replaces
            // the message of the validator just before it. So a blank name reports only the
            // required message, and a 101-character name reports only the length message.
            RuleFor(r => r.Firstname).NotEmpty().WithMessage(r => $"You must enter the your firstname").MaximumLength(100).WithMessage(r => $"Your firstname cannot be longer than 100 characters in length");
            RuleFor(r => r.Surname).NotEmpty().WithMessage(r => $"You must enter the your surname").MaximumLength(100).WithMessage(r => $"Your surname cannot be longer than 100 characters in length");
            // Only presence is checked, so any date passes, with no range or age limit.
            RuleFor(r => r.DateOfBirth).NotNull().WithMessage(r => $"You must your date of birth");
            RuleFor(r => r.PhoneNumber).NotEmpty().WithMessage(r => $"You must enter your contact number").MaximumLength(30).WithMessage(r => $"Your contact number cannot be longer than 30 characters in length");
            RuleFor(r => r.Email).NotEmpty().WithMessage(r => $"You must enter your email address").MaximumLength(200).WithMessage(r => $"Your email address cannot be longer than 200 characters in length");
            // A null Address fails here once and the line rules below are skipped, giving one
            // error instead of one per address field.
            RuleFor(r => r.Address).NotNull().WithMessage(r => $"You must enter your address");
            // Fails whenever the declaration flag is false, so an unticked box produces this
            // message.
            RuleFor(r => r.AgreededToDeclartion).NotEqual(false).WithMessage(r => $"You must agree to the participant declartion");

            // The When guard keeps the nested lambdas from reading through a null Address, which
            // would throw instead of reporting a validation error.
            When(r => r.Address is not null, () =>
            {
                RuleFor(r => r.Address.Line1).NotEmpty().WithMessage(r => $"You must enter your line 1 address").MaximumLength(100).WithMessage("Your line 1 address cannot be longer than 100 characters in length");
                RuleFor(r => r.Address.Line2).MaximumLength(100).WithMessage("Your line 2 address cannot be longer than 100 characters in length");
                RuleFor(r => r.Address.Town).MaximumLength(100).WithMessage("Your town cannot be longer than 100 characters in length");
                RuleFor(r => r.Address.County).MaximumLength(100).WithMessage("Your county cannot be longer than 100 characters in length");
                RuleFor(r => r.Address.Postcode).NotEmpty().WithMessage(r => $"You must enter your post code").MaximumLength(100).WithMessage("Your postcode cannot be longer than 100 characters in length");
            });

            // NextOfKin has no NotNull rule, so leaving it out entirely is accepted, and only a
            // next of kin that is supplied must be complete.
            When (r => r.NextOfKin is not null, () =>
            {
                RuleFor(r => r.NextOfKin.Firstname).NotEmpty().WithMessage(r => $"You must enter your next of kin first name").MaximumLength(100).WithMessage("Your next of kin first name cannot be longer than 100 characters in length");
                RuleFor(r => r.NextOfKin.Surname).NotEmpty().WithMessage(r => $"You must enter your next of kin last name").MaximumLength(100).WithMessage("Your next of kin last name cannot be longer than 100 characters in length");
                RuleFor(r => r.NextOfKin.PhoneNumber).NotEmpty().WithMessage(r => $"You must enter your next of kin phone number").MaximumLength(30).WithMessage("Your next of kin phone number cannot be longer than 30 characters in length");
                RuleFor(r => r.NextOfKin.Relationship).NotEmpty().WithMessage(r => $"You must enter your next of kin relationship").MaximumLength(100).WithMessage("Your next of kin relationship cannot be longer than 100 characters in length");
                RuleFor(r => r.NextOfKin.Address).NotNull().WithMessage(r => $"You must enter your next of kin address");
                // These rules run only when the outer condition also holds, so both NextOfKin and
                // its Address must be non-null.
                When(r => r.NextOfKin.Address is not null, () =>
                {
                    RuleFor(r => r.NextOfKin.Address.Line1).NotEmpty().WithMessage(r => $"You must enter your next of kin line 1 address").MaximumLength(100).WithMessage("Your next of kin line 1 address cannot be longer than 100 characters in length");
                    RuleFor(r => r.NextOfKin.Address.Line2).MaximumLength(100).WithMessage("Your next of kin line 2 address cannot be longer than 100 characters in length");
                    RuleFor(r => r.NextOfKin.Address.Town).MaximumLength(100).WithMessage("Your next of kin town cannot be longer than 100 characters in length");
                    RuleFor(r => r.NextOfKin.Address.County).MaximumLength(100).WithMessage("Your next of kin county cannot be longer than 100 characters in length");
                    RuleFor(r => r.NextOfKin.Address.Postcode).NotEmpty().WithMessage(r => $"You must enter your next of kin post code").MaximumLength(100).WithMessage("Your next of kin postcode cannot be longer than 100 characters in length");
                });
            });
        }

    }
}
