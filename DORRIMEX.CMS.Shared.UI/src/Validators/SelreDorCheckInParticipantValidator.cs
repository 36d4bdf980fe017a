/*
 * Checks a CheckInParticipantDTO with FluentValidation: names, phone and email must be present and
 * within length caps, date of birth set, the declaration accepted, and the licence, height and
 * weight questions each answered. Race licence details are checked only when HoldRaceLicence is
 * true, and next-of-kin fields only when a NextOfKin object is supplied.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators
{
    public class SelreDorCheckInParticipantValidator: AbstractValidator<CheckInParticipantDTO>
    {
        public SelreDorCheckInParticipantValidator()
        {
            RuleFor(r => r.Firstname).NotEmpty().WithMessage(r => "You must enter the your firstname").MaximumLength(100).WithMessage(r => "Your firstname cannot be longer than 100 characters in length");
            RuleFor(r => r.Surname).NotEmpty().WithMessage(r => "You must enter the your surname").MaximumLength(100).WithMessage(r => "Your surname cannot be longer than 100 characters in length");
            RuleFor(r => r.DateOfBirth).NotNull().WithMessage(r => "You must your date of birth");
            RuleFor(r => r.PhoneNumber).NotEmpty().WithMessage(r => "You must enter your contact number").MaximumLength(30).WithMessage(r => "Your contact number cannot be longer than 30 characters in length");
            // Email is checked for presence and length only, with no format rule.
            RuleFor(r => r.Email).NotEmpty().WithMessage(r => "You must enter your email address").MaximumLength(200).WithMessage(r => "Your email address cannot be longer than 200 characters in length");
            // NotEqual(false) fails only when the value is false.
            RuleFor(r => r.AgreededToDeclartion).NotEqual(false).WithMessage(r => "You must agree to the participant declartion");
            RuleFor(r => r.HoldRaceLicence).NotNull().WithMessage(r =>"Please indicate whether you have a race licence or not");

            // GetValueOrDefault turns an unanswered (null) HoldRaceLicence into false, so the
            // details rule is skipped and the NotNull rule above reports the missing answer
            // instead.
            When(r => r.HoldRaceLicence.GetValueOrDefault(), () =>
            {
                RuleFor(r=>r.RaceLicenceDetails).NotEmpty().WithMessage("Please give details on the race licence you hold").MaximumLength(200).WithMessage("The details cannot be longer than 200 characters"); 

            });

            // These three confirmations only need an answer; a false answer passes, since only
            // null is rejected.
            RuleFor(r=>r.LicenceConfirmed).NotNull().WithMessage(r=>"Please indicate whether you have a valid licence for longer than 1 year");
            RuleFor(r=>r.HeightConfirmed).NotNull().WithMessage(r=>"Please indicate whether you are between the valid height range");
            RuleFor(r=>r.WeightConfirmed).NotNull().WithMessage(r=>"Please indicate whether you are between the valid weight range");

            // The guard stops the nested selectors from reading through a null NextOfKin; when it
            // is null, no next-of-kin field is required at all.
            When(r => r.NextOfKin != null, () =>
            {
                RuleFor(r => r.NextOfKin.Firstname).NotEmpty().WithMessage(r => "You must enter your next of kin first name").MaximumLength(100).WithMessage("Your next of kin first name cannot be longer than 100 characters in length");
                RuleFor(r => r.NextOfKin.Surname).NotEmpty().WithMessage(r => "You must enter your next of kin last name").MaximumLength(100).WithMessage("Your next of kin last name cannot be longer than 100 characters in length");
                RuleFor(r => r.NextOfKin.PhoneNumber).NotEmpty().WithMessage(r => "You must enter your next of kin phone number").MaximumLength(30).WithMessage("Your next of kin phone number cannot be longer than 30 characters in length");
                RuleFor(r => r.NextOfKin.Relationship).NotEmpty().WithMessage(r => "You must enter your next of kin relationship").MaximumLength(100).WithMessage("Your next of kin relationship cannot be longer than 100 characters in length");

            });
        }
    }
}
