/*
 * Checks a ClubDTO with FluentValidation, requiring a non-empty Name of at most 200 characters and
 * a non-empty Description of at most 500, each failure with its own message.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators
{
	public class ClubRegisterValidator : AbstractValidator<ClubDTO>
	{
		public ClubRegisterValidator()
		{
			RuleFor(r => r.Name).NotEmpty().WithMessage("You must enter your clubs name").MaximumLength(200).WithMessage("Your clubs name cannot be longer than 200 characters in length");
			RuleFor(r => r.Description).NotEmpty().WithMessage("You must enter a breif description abour your club").MaximumLength(500).WithMessage("The description cannot be longer than 500 characters in length");
		}
	}
}
