/*
 * Checks a participant's names and vehicle make and model, building each message from the record's
 * own ParticipantTitle or VehicleTitle rather than from fixed wording.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Validators;

public class ParticipantValidator : AbstractValidator<ParticipantDTO>
{

    public ParticipantValidator()
    {
        // NotEmpty rejects null, empty or whitespace text, while MaximumLength lets null pass, so
        // a missing name reports only the first message.
        RuleFor(r => r.Firstname)
            .NotEmpty().WithMessage(r => $"You must enter the {r.ParticipantTitle} firstname")
            .MaximumLength(100).WithMessage(r => $"Your {r.ParticipantTitle} firstname cannot be longer than 100 characters in length");

        RuleFor(r => r.Surname)
            .NotEmpty().WithMessage(r => $"You must enter the {r.ParticipantTitle} surname")
            .MaximumLength(100).WithMessage(r => $"Your {r.ParticipantTitle} surname cannot be longer than 100 characters in length");

        // NotEmpty on the int refuses 0, the MakeId of a form with no make chosen.
        RuleFor(r => r.MakeId)
            .NotEmpty().WithMessage(r => $"You must select the {r.VehicleTitle} make");

        // The model is free text capped at 100 characters, unlike the make, which is an id chosen
        // from a list.
        RuleFor(r => r.Model)
            .NotEmpty().WithMessage(r => $"You must enter the {r.VehicleTitle} model")
            .MaximumLength(100).WithMessage(r => $"The {r.VehicleTitle} model cannot be longer than 100 characters in length");

    }
}
