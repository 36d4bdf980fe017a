/*
 * Renders each validator case inside a bUnit EditForm with FluentValidationValidator and a
 * ValidationSummary, submits it, and compares the messages shown with the expected list in any
 * order. The constructor builds the services the validators draw on: localization reading en.json,
 * a website service fixed to English, an account service proxy that answers only the email check,
 * and one IValidator registration per model type. A case either relies on that registration,
 * chosen by the model's type, or passes its own validator instance. Passing an instance is how the
 * SelreDor check-in rules are tried on the same model type.
 */
using System.Reflection;
using Blazored.FluentValidation;
using Bunit;
using CMS.Client.Services;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using QuestionDTO = DORRIMEX.CMS.Common.DTOs.Questionnaire.QuestionDTO;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Validators;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Tests.SharedUI;

/// <summary>
/// The validators hold the rules of the login, register, check-in, track-entry, questionnaire and
/// club forms. Each runs through FluentValidationValidator in a submitted EditForm, as the forms use
/// it, and the test reads the messages the form shows: for an empty form, a wrong field, good input.
/// </summary>
public class ValidatorTests : BunitContext
{
    /// <summary>
    /// Only this address counts as taken in AccountServiceFake; the register case that sets it
    /// expects the existing-account message.
    /// </summary>
    private const string UsedEmail = "taken@example.com";

    public ValidatorTests()
    {
        // Registered as Program.cs registers them, with the program's JSON localizer and en.json.
        Services.AddLocalization(options => options.ResourcesPath = "Resources");
        // The language is fixed to "en", matching the en.json the localizer reads, so every
        // expected message below is English text.
        Services.AddScoped<IWebsiteService>(_ => new ClientWebsiteService { CurrentIsoLanguage = "en" });
        Services.AddScoped<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        // DispatchProxy.Create builds an IAccountService whose every call is routed to
        // AccountServiceFake.Invoke.
        Services.AddScoped(_ => DispatchProxy.Create<IAccountService, AccountServiceFake>());
        // FluentValidationValidator resolves an IValidator<T> for the form model's type from these
        // registrations. A model type with no registration here would need its validator passed in
        // its case.
        Services.AddTransient<IValidator<CheckInParticipantDTO>, CheckInParticipantValidator>();
        Services.AddTransient<IValidator<ClubDTO>, ClubRegisterValidator>();
        Services.AddTransient<IValidator<LoginRequestDTO>, LoginRequestDTOValidator>();
        Services.AddTransient<IValidator<OrderManageDTO>, OrderManageValidator>();
        Services.AddTransient<IValidator<ParticipantDTO>, ParticipantValidator>();
        Services.AddTransient<IValidator<QuestionDTO>, QuestionValidator>();
        Services.AddTransient<IValidator<RegisterRequestDTO>, RegisterRequestDTOValidator>();

        // The factory reads en.json from the assembly of the first type it is asked for; in the
        // program that is the client's App.
        Services.GetRequiredService<IStringLocalizerFactory>().Create(typeof(ClientWebsiteService));
    }

    /// <summary>
    /// One character over the 100 limit that the participant firstname message names.
    /// </summary>
    private static readonly string Long101 = new('x', 101);

    /// <summary>
    /// A check-in participant that passes both check-in validators. Cases change one or two fields
    /// of a fresh copy, so each failure is seen on its own. WeightConfirmed is false to show that a
    /// no answer passes the SelreDor rules, which only ask for the question to be answered.
    /// </summary>
    private static CheckInParticipantDTO Participant() => new()
    {
        Firstname = "Ann", Surname = "Lee", DateOfBirth = new DateOnly(1990, 1, 2), PhoneNumber = "01632 960 001",
        Email = "ann@example.com", AgreededToDeclartion = true,
        Address = new AddressDTO { Line1 = "1 High Street", Postcode = "AB1 2CD" },
        HoldRaceLicence = false, LicenceConfirmed = true, HeightConfirmed = true, WeightConfirmed = false
    };

    /// <summary>
    /// A registration that passes with a GBR address and no passport number; the Spanish case swaps
    /// in an ESP address and then expects the line-1 and passport messages.
    /// </summary>
    private static RegisterRequestDTO Registration() => new()
    {
        FirstName = "Ann", Surname = "Lee", Email = "ann@example.com", Password = "password1", ContactNumber = "01632 960 001",
        Address = new AddressDTO { Line1 = "1 High Street", Postcode = "AB1 2CD", Country = new CountryDTO { ISO3 = "GBR" } }
    };

    /// <summary>
    /// Wraps one question in the order model the questionnaire validator checks. Mandatory decides
    /// whether a null answer fails, and the length case gives a mandatory question 501 characters,
    /// one over the limit in its message.
    /// </summary>
    private static OrderManageDTO Questions(string answer, bool mandatory = true) => new()
    {
        Questions = [new QuestionDTO { Question = "Car number?", Mandatory = mandatory, Answer = answer }]
    };

    /// <summary>Case name, model, the validator the form passes (null: the registered one), messages shown.</summary>
    public static TheoryData<string, object, IValidator, string[]> Cases => new()
    {
        { "check-in empty", new CheckInParticipantDTO(), null, ["You must enter the your firstname", "You must enter the your surname",
            "You must your date of birth", "You must enter your contact number", "You must enter your email address",
            "You must enter your address", "You must agree to the participant declartion"] },
        { "check-in phone too long, address line 1 missing", Change(Participant(), p => { p.PhoneNumber = new string('1', 31); p.Address.Line1 = null; }),
            null, ["Your contact number cannot be longer than 30 characters in length", "You must enter your line 1 address"] },
        { "check-in good", Participant(), null, [] },

        { "SelreDor check-in empty", new CheckInParticipantDTO(), new SelreDorCheckInParticipantValidator(), ["You must enter the your firstname",
            "You must enter the your surname", "You must your date of birth", "You must enter your contact number",
            "You must enter your email address", "You must agree to the participant declartion",
            "Please indicate whether you have a race licence or not", "Please indicate whether you have a valid licence for longer than 1 year",
            "Please indicate whether you are between the valid height range", "Please indicate whether you are between the valid weight range"] },
        { "SelreDor race licence without details", Change(Participant(), p => p.HoldRaceLicence = true), new SelreDorCheckInParticipantValidator(),
            ["Please give details on the race licence you hold"] },
        { "SelreDor good, a no answer passes", Participant(), new SelreDorCheckInParticipantValidator(), [] },

        { "club empty", new ClubDTO(), null, ["You must enter your clubs name", "You must enter a breif description abour your club"] },
        { "club name too long", new ClubDTO { Name = new string('x', 201), Description = "Classic cars" }, null,
            ["Your clubs name cannot be longer than 200 characters in length"] },
        { "club good", new ClubDTO { Name = "Classic Club", Description = "Classic cars" }, null, [] },

        { "login empty", new LoginRequestDTO(), null, ["Please enter your email address", "Please enter your password"] },
        { "login wrong email and short password", new LoginRequestDTO { Email = "nobody", Password = "short" }, null,
            ["Please enter a valid email address", "Your password must be at least 8 characters long"] },
        { "login good", new LoginRequestDTO { Email = "ann@example.com", Password = "password1" }, null, [] },

        { "mandatory question unanswered", Questions(null), null, ["Please answer \"Car number?\" it is mandatory"] },
        { "answer too long", Questions(new string('x', 501)), null, ["The maximum length is 500"] },
        { "optional question unanswered", Questions(null, mandatory: false), null, [] },

        { "participant empty", new ParticipantDTO { ParticipantTitle = "driver's", VehicleTitle = "car" }, null,
            ["You must enter the driver's firstname", "You must enter the driver's surname", "You must select the car make", "You must enter the car model"] },
        { "participant firstname too long", new ParticipantDTO { Firstname = Long101, Surname = "Lee", MakeId = 1, Model = "Mini", ParticipantTitle = "driver's" }, null,
            ["Your driver's firstname cannot be longer than 100 characters in length"] },
        { "participant good", new ParticipantDTO { Firstname = "Ann", Surname = "Lee", MakeId = 1, Model = "Mini" }, null, [] },

        { "register empty", new RegisterRequestDTO(), null, ["Please enter your first name", "Please enter your last name",
            "Please enter your email address", "Please enter a password", "Please enter your contact number"] },
        { "register used email, Spanish address without line 1 or passport, date of birth required",
            Change(Registration(), r => { r.Email = UsedEmail; r.DoBMandatory = true; r.Address = new AddressDTO { Postcode = "28001", Country = new CountryDTO { ISO3 = "ESP" } }; }),
            null, ["An account with this email address already exists", "Please enter your date of birth",
                "Please enter the first line of your address", "Please enter your passport number"] },
        { "register good", Registration(), null, [] },
    };

    /// <summary>
    /// Cases is an expression-bodied property, so every read builds new models, and a Change made
    /// in one case cannot reach another.
    /// </summary>
    [Theory]
    [MemberData(nameof(Cases))]
    public void The_form_shows_the_validator_messages(string name, object model, IValidator validator, string[] expected)
    {
        // EditForm receives the model and a child fragment, and builds the EditContext the
        // validator and the summary attach to.
        var form = Render<EditForm>(parameters => parameters
            .Add(f => f.Model, model)
            .Add(f => f.ChildContent, (RenderFragment<EditContext>)(_ => builder =>
            {
                // With no Validator parameter, FluentValidationValidator resolves one for the
                // model's type from the services registered above.
                builder.OpenComponent<FluentValidationValidator>(0);
                if (validator != null)
                    builder.AddComponentParameter(1, nameof(FluentValidationValidator.Validator), validator);
                builder.CloseComponent();
                // ValidationSummary renders each message held by the EditContext as an element
                // with the validation-message class, which is what the test reads.
                builder.OpenComponent<ValidationSummary>(2);
                builder.CloseComponent();
            })));

        // Submitting validates the whole model through the EditContext, so the messages for empty
        // fields appear without any field being edited.
        form.Find("form").Submit();

        // Both lists are sorted before comparing, because the order the rules report in is not
        // under test, while duplicates still count. On failure the text lists what was shown, for
        // example "login empty: Please enter your email address | Please enter your password".
        var shown = form.FindAll(".validation-message").Select(m => m.TextContent).Order();
        Assert.True(expected.Order().SequenceEqual(shown), $"{name}: {string.Join(" | ", shown)}");
    }

    /// <summary>
    /// Applies the change and returns the same instance, so a case can start from a valid model and
    /// break a field inline.
    /// </summary>
    private static T Change<T>(T model, Action<T> change)
    {
        change(model);
        return model;
    }

    /// <summary>
    /// IAccountService answering the one call the register rules make: whether an email is taken.
    /// </summary>
    public class AccountServiceFake : DispatchProxy
    {
        /// <summary>
        /// Answers AccountAddressUsed with a completed task that is true only for UsedEmail; a null
        /// email gives false. Any other member throws NotSupportedException, so a rule calling
        /// something else fails its case.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IAccountService.AccountAddressUsed)
                ? Task.FromResult((string)args[0] == UsedEmail)
                : throw new NotSupportedException(method.Name);
    }
}
