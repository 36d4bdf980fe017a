using DORRIMEX.CMS.Common.DTOs.Checkout;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators;

/// <summary>
/// The checkout's gift recipient form: each recipient needs a first name and a surname, and the
/// personalised message is at most 200 characters, as the form tells the customer.
/// </summary>
public class CheckoutDTOValidator : AbstractValidator<CheckoutDTO>
{
    public CheckoutDTOValidator()
    {
        RuleForEach(r => r.GiftRecipients).ChildRules(recipient =>
        {
            recipient.RuleFor(r => r.Firstname)
                .NotEmpty().WithMessage(r => $"You must enter the recipient's firstname for {r.ProductName}")
                .MaximumLength(100).WithMessage("The recipient's firstname cannot be longer than 100 characters in length");
            recipient.RuleFor(r => r.Lastname)
                .NotEmpty().WithMessage(r => $"You must enter the recipient's surname for {r.ProductName}")
                .MaximumLength(100).WithMessage("The recipient's surname cannot be longer than 100 characters in length");
            recipient.RuleFor(r => r.GreetingMessage)
                .MaximumLength(200).WithMessage("The personalised message cannot be longer than 200 characters in length");
        });
    }
}
