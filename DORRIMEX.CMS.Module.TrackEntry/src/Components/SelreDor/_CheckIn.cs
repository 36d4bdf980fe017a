/*
 * Shows a participant check-in form for a track-entry order item named by the page URL's "id"
 * query value, built by hand with RenderTreeBuilder. OnInitializedAsync reads that id, loads the
 * participant DTO through ITrackEntryService and wraps it in an EditContext. BuildRenderTree then
 * shows one of four things: a loading indicator, a load-failure message, a wrong-account notice,
 * or the EditForm. Form fields bind directly to the DTO and its NextOfKin object through setter
 * lambdas and value expressions, so each edit changes _participant in place. OnClickCheckIn
 * validates with the FluentValidationValidator captured during rendering, then sends the same
 * object to SaveCheckInParticipant.
 */
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Validators;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.Blazor.Shared.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Blazored.FluentValidation;
using System.Linq.Expressions;
using System.Web;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor;

/// <summary>
/// Declares no component parameters; all input comes from injected services and the current URL.
/// </summary>
public class _CheckIn : ComponentBase
{
    /// <summary>
    /// Resource keys used below, such as Firstname, Surname and ProceedWarning, are looked up
    /// against the Widgets._CheckIn type, not this component.
    /// </summary>
    [Inject] IStringLocalizer<DORRIMEX.CMS.Module.TrackEntry.Widgets._CheckIn> L { get; set; } = default!;
    [Inject] IToastService ToastService { get; set; } = default!;
    [Inject] ITrackEntryService TrackEntryService { get; set; } = default!;
    [Inject] NavigationManager NavManager { get; set; } = default!;

    /// <summary>
    /// True while a save is running. It adds the "disabled" class and busy text to the button, and
    /// makes a repeated click return early.
    /// </summary>
    private bool _checkingin = false;
    /// <summary>
    /// Starts true, so the first render, made before OnInitializedAsync finishes awaiting the
    /// service, shows the loading component.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Set only when the query id parses as a Guid. OnClickCheckIn passes it to
    /// SaveCheckInParticipant.
    /// </summary>
    private Guid? _orderItemId;
    private CheckInParticipantDTO? _participant;
    /// <summary>
    /// Holds the email loaded with the invite. Editing the Email field later changes
    /// participant.Email but not this value, so the wrong-account check keeps comparing against the
    /// invite address.
    /// </summary>
    private string? _inviteEmail;
    /// <summary>
    /// Created only when a participant was loaded; it stays null otherwise, and the form branch is
    /// then skipped.
    /// </summary>
    private EditContext? _editContext;
    /// <summary>
    /// Filled by the reference capture in RenderForm, so it is null until the form has rendered at
    /// least once.
    /// </summary>
    private FluentValidationValidator? _fluentValidationValidator;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Every branch uses its own constant sequence number, so Blazor's diff can tell the
        // branches apart when the state changes between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        // The checks run in order: loading, nothing loaded, wrong account, then the form. A later
        // branch can therefore assume _participant is non-null.
        if (_loading)
        {
            builder.OpenComponent<_Loading>(2);
            builder.CloseComponent();
        }
        else if (_participant == null)
        {
            builder.AddMarkupContent(3, "<section><h2>Please check the link you was supplied. Unable to load information.</h2></section>");
        }
        else if (_inviteEmail != _participant.LoggedInEmail)
        {
            // C# string != is ordinal and case-sensitive. Addresses that differ only in letter
            // case therefore count as a different account.
            RenderWrongAccount(builder, 4);
        }
        else if (_editContext != null)
        {
            // The form receives the prebuilt EditContext rather than a Model, so validation state
            // stays tied to the same _participant instance.
            builder.OpenComponent<EditForm>(5);
            builder.AddComponentParameter(6, "EditContext", _editContext);
            // The EditContext argument is ignored; the lambda returns the RenderForm method group,
            // which reads _participant directly.
            builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Wraps its output in a region, so its internal sequence numbers start again at 0, independent
    /// of the caller's numbering.
    /// </summary>
    private void RenderWrongAccount(RenderTreeBuilder builder, int sequence)
    {
        // Only reached from the branch where _participant is known to be non-null.
        var participant = _participant!;
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.AddMarkupContent(1, "<h2><i class=\"fas fa-error\"></i><span>Unable to continue</span></h2>\n");
        builder.OpenElement(2, "p");
        builder.AddAttribute(3, "class", "error");
        builder.AddContent(4, "This invite link is for ");
        // AddContent with a string HTML-encodes it, so both email addresses appear as plain text.
        builder.AddContent(5, participant.Email);
        builder.AddContent(6, ". You are currently logged in with ");
        builder.AddContent(7, participant.LoggedInEmail);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n");
        builder.AddMarkupContent(9, "<p>Please login with the correct email address to be able to complete this check-in</p>\n");
        builder.AddMarkupContent(10, "<div class=\"grid-x align-center\"><div class=\"cell shrink\"><a class=\"button\"><i class=\"fas fa-exit-door\"></i>\n<span>Logout</span></a></div></div>\n");
        builder.AddMarkupContent(11, "<p>If the email address on this invite is incorrect please contact the event host who will be able to change it for you.</p>");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Lays out the whole form: a validator, a warning, a left column of field sections, a
    /// declaration column, and the action row.
    /// </summary>
    private void RenderForm(RenderTreeBuilder builder)
    {
        var participant = _participant!;

        builder.OpenComponent<FluentValidationValidator>(0);
        // A new validator instance is passed on each render of the form.
        builder.AddComponentParameter(1, "Validator", (FluentValidation.IValidator)new SelreDorCheckInParticipantValidator());
        // Keeps a reference to the rendered validator component, so OnClickCheckIn can call
        // ValidateAsync on it.
        builder.AddComponentReferenceCapture(2, value => _fluentValidationValidator = (FluentValidationValidator)value);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n");

        builder.OpenElement(4, "p");
        builder.AddAttribute(5, "class", "warning");
        builder.AddContent(6, L["ProceedWarning"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "grid-x grid-margin-x");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "cell small-12 large-6");
        // Each section gets an even sequence number and the separators between them get odd ones,
        // so every frame at this level has a unique, fixed number.
        RenderSection(builder, 12, "fa-user", "Your details", RenderPersonalDetails);
        builder.AddMarkupContent(13, "\n");
        RenderSection(builder, 14, "fa-users-medical", "Emergency Contact", RenderEmergencyContact);
        builder.AddMarkupContent(15, "\n");
        // The text-area helper starts at sequence 0 because RenderSection inserts the fragment
        // through AddContent, which gives it its own sequence space. The lambdas capture the local
        // participant, so edits write into the loaded DTO.
        RenderSection(builder, 16, "fa-pot-food", "Dietary Requirments", b => RenderTextArea(b, 0, "dietInfo",
            "Please advise us of any dietary requirments you may have", "6", participant.DietaryInformation,
            value => participant.DietaryInformation = value, () => participant.DietaryInformation));
        builder.AddMarkupContent(17, "\n");
        RenderSection(builder, 18, "fa-note-medical", "Medical Information", b => RenderTextArea(b, 0, "medicalInfo",
            "Please advise us of any medical information that we should be aware of", "6", participant.MedialInformation,
            value => participant.MedialInformation = value, () => participant.MedialInformation));
        builder.AddMarkupContent(19, "\n");
        RenderSection(builder, 20, "fa-steering-wheel", "Driving Information", RenderDrivingInformation);
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "cell small-12 large-6");
        RenderDeclaration(builder, 24);
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "cell small-12");
        RenderActions(builder, 28);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// The icon and title are interpolated into raw markup without encoding, so callers pass fixed
    /// literal text.
    /// </summary>
    private static void RenderSection(RenderTreeBuilder builder, int sequence, string icon, string title, RenderFragment fields)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.AddMarkupContent(1, $"<h2><i class=\"fas {icon}\"></i>\n<span>{title}</span></h2>\n");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "content");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-x grid-margin-x");
        // Adding a RenderFragment with AddContent runs it inside its own region, letting each
        // field renderer number its frames from 0.
        builder.AddContent(6, fields);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each LocalizedString from L is converted implicitly to its string value when passed as the
    /// label.
    /// </summary>
    private void RenderPersonalDetails(RenderTreeBuilder builder)
    {
        var participant = _participant!;

        RenderTextInput(builder, 0, "txtName", "text", L["Firstname"], participant.Firstname,
            value => participant.Firstname = value, () => participant.Firstname);
        builder.AddMarkupContent(1, "\n");
        RenderTextInput(builder, 2, "txtSurname", "text", L["Surname"], participant.Surname,
            value => participant.Surname = value, () => participant.Surname);
        builder.AddMarkupContent(3, "\n");
        RenderTextInput(builder, 4, "txtEmail", "email", L["Email"], participant.Email,
            value => participant.Email = value, () => participant.Email);
        builder.AddMarkupContent(5, "\n");
        RenderTextInput(builder, 6, "txtPhone", "tel", L["ContactNumber"], participant.PhoneNumber,
            value => participant.PhoneNumber = value, () => participant.PhoneNumber);
        builder.AddMarkupContent(7, "\n");

        // Date of birth is written inline rather than through RenderTextInput, because that helper
        // only handles string fields and this one is DateOnly?.
        builder.OpenRegion(8);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cell small-12 form-control");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", "txtDob");
        builder.AddContent(4, L["DoB"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenComponent<InputDate<DateOnly?>>(6);
        builder.AddComponentParameter(7, "id", "txtDob");
        builder.AddComponentParameter(8, "Value", participant.DateOfBirth);
        // Creating the callback with this as receiver makes the component re-render after the
        // assignment.
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => participant.DateOfBirth = value));
        builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<DateOnly?>>)(() => participant.DateOfBirth));
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\n");
        RenderValidationMessage(builder, 12, () => participant.DateOfBirth);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Reads NextOfKin once; it must be non-null when the form renders, and every setter lambda
    /// below writes into that same object.
    /// </summary>
    private void RenderEmergencyContact(RenderTreeBuilder builder)
    {
        var nextOfKin = _participant!.NextOfKin;

        RenderTextInput(builder, 0, "txtNOKName", "text", L["Firstname"], nextOfKin.Firstname,
            value => nextOfKin.Firstname = value, () => nextOfKin.Firstname);
        builder.AddMarkupContent(1, "\n");
        RenderTextInput(builder, 2, "txtNOKLastName", "text", L["Surname"], nextOfKin.Surname,
            value => nextOfKin.Surname = value, () => nextOfKin.Surname);
        builder.AddMarkupContent(3, "\n");
        RenderTextInput(builder, 4, "txtNOKPhone", "tel", L["ContactNumber"], nextOfKin.PhoneNumber,
            value => nextOfKin.PhoneNumber = value, () => nextOfKin.PhoneNumber);
        builder.AddMarkupContent(5, "\n");
        RenderTextInput(builder, 6, "txtNOKRel", "text", L["ContactRelationship"], nextOfKin.Relationship,
            value => nextOfKin.Relationship = value, () => nextOfKin.Relationship);
    }

    /// <summary>
    /// Renders the yes/no driving questions, plus a details box that appears only for race-licence
    /// holders.
    /// </summary>
    private void RenderDrivingInformation(RenderTreeBuilder builder)
    {
        var participant = _participant!;

        RenderSwitch(builder, 0, "holdRaceLicence", "Do you hold a Race Licence?", participant.HoldRaceLicence,
            value => participant.HoldRaceLicence = value, () => participant.HoldRaceLicence);
        // GetValueOrDefault turns null into false, so the details box is hidden until the switch
        // is set to true. Changing the switch re-renders this component, which shows or hides the
        // box.
        if (participant.HoldRaceLicence.GetValueOrDefault())
        {
            // Keeps sequence 1 whether or not it is emitted, so the frames around it keep stable
            // numbers.
            RenderTextArea(builder, 1, "raceLiceneInfo", "Please give details on your race licence", "3",
                participant.RaceLicenceDetails, value => participant.RaceLicenceDetails = value,
                () => participant.RaceLicenceDetails);
        }
        RenderSwitch(builder, 2, "confirmLicence", "Have you held a valid driving licence for over a year?",
            participant.LicenceConfirmed, value => participant.LicenceConfirmed = value,
            () => participant.LicenceConfirmed);
        builder.AddMarkupContent(3, "\n");
        RenderSwitch(builder, 4, "confirmHeight", "Are you between 5’ and 6’4? ", participant.HeightConfirmed,
            value => participant.HeightConfirmed = value, () => participant.HeightConfirmed);
        builder.AddMarkupContent(5, "\n");
        RenderSwitch(builder, 6, "confirmWeight", "Are you under 18 stone (115kg)?", participant.WeightConfirmed,
            value => participant.WeightConfirmed = value, () => participant.WeightConfirmed);
    }

    /// <summary>
    /// Renders the declaration text and the agreement checkbox; Text1, Text2 and each entry in
    /// Lines come from the service.
    /// </summary>
    private void RenderDeclaration(RenderTreeBuilder builder, int sequence)
    {
        var participant = _participant!;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "declartion");
        builder.AddMarkupContent(2, "<h2><i class=\"fas fa-file-shield\"></i>\n<span>Participant Declartion</span></h2>\n");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "content");
        // The cast to MarkupString makes the service text render as raw HTML instead of encoded
        // text.
        builder.AddContent(5, (MarkupString)participant.Text1);
        builder.AddMarkupContent(6, "\n");
        builder.AddContent(7, (MarkupString)participant.Text2);
        builder.AddMarkupContent(8, "\n");
        builder.OpenElement(9, "ol");
        // Every list item reuses sequence numbers 10 and 11, the usual pattern for loops in a
        // render tree; items are matched by position.
        foreach (string line in participant.Lines)
        {
            builder.OpenElement(10, "li");
            builder.AddContent(11, (MarkupString)line);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "form-control");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "grid-x v-align-text");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "cell small-2");
        // After a check-in has been recorded, a static, checked, disabled checkbox replaces the
        // bound input, so the agreement cannot be changed. The validation message below is still
        // rendered.
        if (participant.CheckedIn.HasValue)
        {
            builder.AddMarkupContent(19, "<input type=\"checkbox\" class=\"large\" style=\"margin: 0\" checked=\"checked\" disabled>");
        }
        else
        {
            builder.OpenComponent<InputCheckbox>(20);
            builder.AddComponentParameter(21, "id", "chkAgree");
            builder.AddComponentParameter(22, "class", "large");
            builder.AddComponentParameter(23, "style", "margin: 0");
            builder.AddComponentParameter(24, "Value", participant.AgreededToDeclartion);
            builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => participant.AgreededToDeclartion = value));
            builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<bool>>)(() => participant.AgreededToDeclartion));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n");
        // The label's for attribute points at chkAgree, which only exists when the InputCheckbox
        // branch was rendered.
        builder.AddMarkupContent(28, "<div class=\"cell small-10\"><label class=\"text-warning\" for=\"chkAgree\">I have read and hereby make the participant declaration set out above</label></div>");
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n");
        RenderValidationMessage(builder, 30, () => participant.AgreededToDeclartion);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the submit button, the data-use notice and the summary of all validation messages.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "content");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid-x grid-margin-x");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "cell shrink");
        // The two button variants use different sequence numbers, 7 and 8, so switching between
        // them replaces the region instead of patching it.
        if (!_participant!.CheckedIn.HasValue)
            RenderCheckInButton(builder, 7, "Checking In...", "Check me in");
        else
            RenderCheckInButton(builder, 8, "Updating...", "Update my details");
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n");
        builder.AddMarkupContent(10, "<div class=\"cell auto v-align-text\"><p>\nI understand that my personal data will be collected and used in accordance with CALRENO’s <a href=\"https://shop.calreno.example/About/Legal\">privacy policy</a></p></div>");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n");
        // Shows all messages held by the EditContext that the surrounding EditForm cascades.
        builder.OpenComponent<ValidationSummary>(12);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// An anchor stands in for a button. Its "disabled" class only changes styling; clicks still
    /// reach OnClickCheckIn, which checks _checkingin itself.
    /// </summary>
    private void RenderCheckInButton(RenderTreeBuilder builder, int sequence, string busyText, string idleText)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "button large " + (_checkingin ? "disabled" : ""));
        // The handler is bound to this component, so the button state re-renders once the async
        // handler finishes.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckIn));
        builder.AddMarkupContent(3, "<i class=\"fas fa-check\"></i>");
        if (_checkingin)
            builder.AddMarkupContent(4, $"<span>{busyText}</span>");
        else
            builder.AddMarkupContent(5, $"<span>{idleText}</span>");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// One labelled InputText inside a grid cell. The same valueExpression identifies the field for
    /// InputText's validation state and for the ValidationMessage below it.
    /// </summary>
    private void RenderTextInput(RenderTreeBuilder builder, int sequence, string id, string type, string label,
        string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cell small-12 form-control");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", id);
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenComponent<InputText>(6);
        builder.AddComponentParameter(7, "id", id);
        builder.AddComponentParameter(8, "type", type);
        builder.AddComponentParameter(9, "Value", value);
        // setValue writes into the DTO and the callback then re-renders this component; the input
        // itself does not store the value.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(11, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n");
        RenderValidationMessage(builder, 13, valueExpression);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Works like RenderTextInput but with an InputTextArea. Here the label is interpolated
    /// straight into markup, so it must be literal text.
    /// </summary>
    private void RenderTextArea(RenderTreeBuilder builder, int sequence, string id, string label, string rows,
        string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cell small-12 form-control");
        builder.AddMarkupContent(2, $"<label for=\"{id}\">{label}</label>\n");
        builder.OpenComponent<InputTextArea>(3);
        builder.AddComponentParameter(4, "id", id);
        builder.AddComponentParameter(5, "rows", rows);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(8, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\n");
        RenderValidationMessage(builder, 10, valueExpression);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// _SwitchInputNullable is given only Value and ValueChanged, not a value expression.
    /// valueExpression is used solely to link the ValidationMessage to the right DTO property.
    /// </summary>
    private void RenderSwitch(RenderTreeBuilder builder, int sequence, string id, string label, bool? value,
        Action<bool?> setValue, Expression<Func<bool?>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cell small-12 form-control");
        builder.AddMarkupContent(2, $"<label for=\"{id}\">{label}</label>\n");
        builder.OpenComponent<_SwitchInputNullable>(3);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool?>(this, setValue));
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\n");
        RenderValidationMessage(builder, 7, valueExpression);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// TValue is inferred from the expression's type; for example, the DateOfBirth field yields
    /// ValidationMessage&lt;DateOnly?&gt;.
    /// </summary>
    private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ValidationMessage<TValue>>(0);
        builder.AddComponentParameter(1, "For", field);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Runs once before the first interactive render; all later rendering depends on the fields set
    /// here.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var uri = new Uri(NavManager.Uri);
        // The query string is lowercased before parsing, so a key of "ID" or "Id" still matches
        // "id"; Guid.TryParse accepts lowercase hex digits. A missing or malformed id leaves
        // _participant null, which shows the load-failure message.
        if (Guid.TryParse(HttpUtility.ParseQueryString(uri.Query.ToLower()).Get("id"), out Guid value))
        {
            _orderItemId = value;
            // A null result is handled below; in that case _editContext and _inviteEmail also stay
            // null.
            _participant = await TrackEntryService.GetCheckInParticipant(value);
            if (_participant != null)
            {
                // The EditContext wraps the same object the form fields write to, so validation
                // sees every edit.
                _editContext = new EditContext(_participant);
                _inviteEmail = _participant.Email;
            }
        }

        // Blazor re-renders after this method completes, replacing the loading indicator with one
        // of the other branches.
        _loading = false;
    }

    /// <summary>
    /// Validates, sends the edited DTO to the service, then reports the result in a toast.
    /// </summary>
    private async Task OnClickCheckIn()
    {
        // An invalid form returns before _checkingin is set; the messages appear in the
        // ValidationSummary and next to each field.
        if (!await _fluentValidationValidator!.ValidateAsync())
        {
            return;
        }

        if (_checkingin)
            return;

        // From here until the reset at the end, the button shows busy text and further clicks
        // return early.
        _checkingin = true;

        // The service returns an int: zero counts as success, and any other value shows the
        // warning toast.
        if (await TrackEntryService.SaveCheckInParticipant(_orderItemId!.Value, _participant!) != 0)
        {
            ToastService.ShowToast("Error when checking in. Please try again or contact us for support.",
                ToastLevel.Warning, autoHideSeconds: 5);
        }
        else
        {
            // Uses the CheckedIn value loaded at initialisation, so a first check-in and a later
            // details update get different success messages.
            if(!_participant!.CheckedIn.HasValue)
                ToastService.ShowToast("Checked in successfully", ToastLevel.Success, autoHideSeconds: 2);
            else
                ToastService.ShowToast("Details successfully saved", ToastLevel.Success, autoHideSeconds: 2);
        }


        // Re-enables the button; the re-render that follows this handler shows the idle text
        // again.
        _checkingin = false;
    }

}
