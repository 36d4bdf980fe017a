/*
 * A Blazor component that looks up a check-in participant by the "id" query parameter and renders
 * an edit form for their details, their next of kin and a declaration. OnInitializedAsync parses
 * the URL, fetches the DTO from ITrackEntryService and creates an EditContext only when a
 * participant comes back. BuildRenderTree uses that state to show a loading indicator, an error
 * paragraph or the form. BuildForm lays out the form and hands each repeated text input to
 * AddTextField, binding every input to the same participant instance the EditContext wraps.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web;

namespace DORRIMEX.CMS.Module.TrackEntry.Components
{
    public class _CheckIn : ComponentBase
    {
        [Inject] private IStringLocalizer<_CheckIn> L { get; set; }
        [Inject] IToastService ToastService { get; set; }
        [Inject] ITrackEntryService TrackEntryService { get; set; }
        [Inject] NavigationManager NavManager { get; set; }

        /// <summary>
        /// Starts true so that any render before the awaited fetch finishes shows the loading
        /// component instead of reading a null participant.
        /// </summary>
        private bool _loading = true;

        private CheckInParticipantDTO _participant;
        private EditContext _editContext;
        /// <summary>
        /// Assigned by the reference capture in BuildForm once the form renders; null before that.
        /// </summary>
        FluentValidationValidator _fluentValidationValidator;

        protected override async Task OnInitializedAsync()
        {
            _loading = true;

            var uri = new Uri(NavManager.Uri);

            // The query is lowercased first so keys such as "ID" or "Id" still match "id";
            // Guid.TryParse reads hex case-insensitively, so the lowercased value parses to the
            // same Guid.
            var queryString = HttpUtility.ParseQueryString(uri.Query.ToLower());
            var param = queryString.Get("id");
            // A missing key makes Get return null and a malformed value fails to parse; either way
            // _participant stays null and the error paragraph is rendered.
            if (Guid.TryParse(param, out Guid idParam))
            {
                _participant = await TrackEntryService.GetCheckInParticipant(idParam);
                if (_participant != null)
                {
                    // The EditContext wraps the same object the inputs write into, so validation
                    // and field-change tracking see each edit directly.
                    _editContext = new EditContext(_participant);
                }
            }
            // Cleared after the await so that the render following OnInitializedAsync replaces the
            // loading component.
            _loading = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The checks run in order: loading, then no participant, then the form.
            if (_loading)
            {
                builder.OpenComponent<_Loading>(0);
                builder.CloseComponent();
                return;
            }

            if (_participant == null)
            {
                // Shown both when the id is missing or malformed and when the service returns
                // null.
                builder.AddMarkupContent(1, "<p class=\"error\">Please check the link you was supplied. Unable to load information.</p>");
                return;
            }

            // Once a participant is loaded this is set too, since OnInitializedAsync assigns both
            // together.
            if (_editContext != null)
            {
                builder.OpenComponent<EditForm>(2);
                builder.AddAttribute(3, "EditContext", _editContext);
                // The lambda ignores its EditContext argument and returns BuildForm, so the form
                // reads state from this component's fields.
                builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
                builder.CloseComponent();
            }
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            // Placed inside the EditForm so it attaches FluentValidation to the cascaded
            // EditContext.
            builder.OpenComponent<FluentValidationValidator>(0);
            builder.AddComponentReferenceCapture(1, value => _fluentValidationValidator = (FluentValidationValidator)value);
            builder.CloseComponent();

            builder.OpenElement(2, "h3");
            builder.AddContent(3, _participant.EventName);
            builder.CloseElement();

            builder.OpenElement(4, "h3");
            builder.AddContent(5, _participant.EventVenue);
            builder.CloseElement();

            builder.OpenElement(6, "h3");
            builder.AddContent(7, $"{L["Group"]} : ");
            builder.AddContent(8, _participant.GroupName);
            builder.CloseElement();

            builder.OpenElement(9, "p");
            // The string cast takes the localized value, and AddContent renders it as encoded
            // text.
            builder.AddContent(10, (string)L["ProceedWarning"]);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "grid-x grid-margin-x");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "cell small-12 medium-6");
            builder.AddMarkupContent(15, "<h3>Your details</h3>");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "grid-x grid-margin-x");
            // Each call gets its own sequence number because AddTextField wraps its output in a
            // region with its own numbering from 0.
            AddTextField(builder, 18, "txtName", "text", L["Firstname"],
                _participant.Firstname, value => _participant.Firstname = value, () => _participant.Firstname);
            AddTextField(builder, 19, "txtSurname", "text", L["Surname"],
                _participant.Surname, value => _participant.Surname = value, () => _participant.Surname);
            AddTextField(builder, 20, "txtEmail", "email", L["Email"],
                _participant.Email, value => _participant.Email = value, () => _participant.Email);
            AddTextField(builder, 21, "txtPhone", "phone", L["ContactNumber"],
                _participant.PhoneNumber, value => _participant.PhoneNumber = value, () => _participant.PhoneNumber);

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "cell small-12");
            builder.OpenElement(24, "label");
            builder.AddAttribute(25, "for", "txtDob");
            builder.AddContent(26, (string)L["DateOfBirth"]);
            builder.CloseElement();
            // Date of birth is a nullable DateOnly, so it is written out here instead of going
            // through the string-only helper. Value, ValueChanged and ValueExpression together
            // give two-way binding and name the field for validation.
            builder.OpenComponent<InputDate<DateOnly?>>(27);
            builder.AddAttribute(28, "id", "txtDob");
            builder.AddAttribute(29, "Value", _participant.DateOfBirth);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<DateOnly?>(this, value => _participant.DateOfBirth = value));
            builder.AddAttribute(31, "ValueExpression", (Expression<Func<DateOnly?>>)(() => _participant.DateOfBirth));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<DateOnly?>>(32);
            builder.AddAttribute(33, "For", (Expression<Func<DateOnly?>>)(() => _participant.DateOfBirth));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(34, "<h3>Your next of kin</h3>");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "grid-x grid-margin-x");
            // NextOfKin is dereferenced directly, so the service must return a participant whose
            // NextOfKin is set or rendering throws.
            AddTextField(builder, 37, "txtNOKName", "text", L["Firstname"],
                _participant.NextOfKin.Firstname, value => _participant.NextOfKin.Firstname = value, () => _participant.NextOfKin.Firstname);
            AddTextField(builder, 38, "txtNOKLastName", "text", L["Surname"],
                _participant.NextOfKin.Surname, value => _participant.NextOfKin.Surname = value, () => _participant.NextOfKin.Surname);
            AddTextField(builder, 39, "txtNOKPhone", "phone", L["ContactNumber"],
                _participant.NextOfKin.PhoneNumber, value => _participant.NextOfKin.PhoneNumber = value, () => _participant.NextOfKin.PhoneNumber);
            AddTextField(builder, 40, "txtNOKRel", "text", L["NextOkKinRelationship"],
                _participant.NextOfKin.Relationship, value => _participant.NextOfKin.Relationship = value, () => _participant.NextOfKin.Relationship);

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "cell small-12");
            builder.OpenElement(43, "label");
            builder.AddAttribute(44, "for", "txtNOKAddress");
            builder.AddContent(45, (string)L["Address"]);
            builder.CloseElement();
            // The address gets only a label and a validation message keyed on the Address property
            // as a whole; no input is rendered for it.
            builder.OpenComponent<ValidationMessage<AddressDTO>>(46);
            builder.AddAttribute(47, "For", (Expression<Func<AddressDTO>>)(() => _participant.NextOfKin.Address));
            builder.CloseComponent();
            builder.CloseElement();
            // Closes the next-of-kin grid and then the left-hand column opened at sequence 13.
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "cell small-12 medium-6");
            builder.AddMarkupContent(50, "<h3>Declartion</h3>");
            // The MarkupString casts make Text1, Text2 and each list line render as raw HTML
            // instead of encoded text.
            builder.AddContent(51, (MarkupString)_participant.Text1);
            builder.AddContent(52, (MarkupString)_participant.Text2);
            builder.OpenElement(53, "ul");
            // Every item reuses sequences 54 and 55; with no keys, the diff matches items by
            // position.
            foreach (string line in _participant.Lines)
            {
                builder.OpenElement(54, "li");
                builder.AddContent(55, (MarkupString)line);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer grid opened at sequence 11.
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a labelled InputText and its ValidationMessage inside one cell. The region
        /// isolates the inner sequence numbers 0 to 12, so a caller passes one sequence per field.
        /// valueExpression must name the same property that value and setValue read and write,
        /// because both the input and the message use it to identify the field.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string type, string label,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "cell small-12");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", id);
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenComponent<InputText>(5);
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "type", type);
            builder.AddAttribute(8, "Value", value);
            // Creating the callback with this as receiver re-renders this component after setValue
            // runs.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(11);
            builder.AddAttribute(12, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
