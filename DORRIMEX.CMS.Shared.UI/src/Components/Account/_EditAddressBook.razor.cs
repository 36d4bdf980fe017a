/*
 * Shows a create-or-edit form for one address book entry and reports back to the parent through
 * OnClose. The form edits the AddressBook parameter in place: the nickname input writes Type, and
 * a nested _PostcodeLookup writes Address through its AddressChanged callback. A submit must pass
 * both the EditForm's data-annotation validation and the lookup's own Validate call before OnClose
 * receives true, while Cancel sends false. The lookup instance is captured during rendering so the
 * submit handlers can call it.
 */
using System.Linq.Expressions;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _EditAddressBook : ComponentBase
{
    /// <summary>
    /// The render methods dereference this without a null check. A null PublicId marks a new entry,
    /// which shows the heading "New Address".
    /// </summary>
    [Parameter] public AddressBookDTO? AddressBook { get; set; }
    /// <summary>
    /// Raised with true after a valid save and with false on cancel. The parent decides what to do
    /// with the edited AddressBook.
    /// </summary>
    [Parameter] public EventCallback<bool> OnClose { get; set; }
    /// <summary>
    /// Set by the reference capture in BuildAddressForm once the lookup has rendered, which happens
    /// before any submit can fire.
    /// </summary>
    private _PostcodeLookup? _postcodeLookup;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "section-container edit-address");
        builder.OpenElement(2, "h3");
        builder.AddMarkupContent(3, "<i class=\"fas fa-address-book\"></i> ");
        builder.AddContent(4, AddressBook!.PublicId.HasValue ? "Edit" : "New");
        builder.AddContent(5, " Address");
        builder.CloseElement();
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "content");
        builder.OpenComponent<EditForm>(8);
        builder.AddComponentParameter(9, nameof(EditForm.Model), AddressBook);
        builder.AddComponentParameter(10, nameof(EditForm.OnValidSubmit), EventCallback.Factory.Create<EditContext>(this, new Func<Task>(HandleValidSubmit)));
        // Invalid submits are still routed to a handler so the lookup can show its own errors
        // alongside the form's errors.
        builder.AddComponentParameter(11, nameof(EditForm.OnInvalidSubmit), EventCallback.Factory.Create<EditContext>(this, new Action(HandleInvalidSubmit)));
        builder.AddComponentParameter(12, nameof(EditForm.ChildContent), (RenderFragment<EditContext>)(context => BuildAddressForm));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildAddressForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "address-lookup");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "form-group");
        builder.AddMarkupContent(5, "<label for=\"AddressNickname\">Address Nickname (To help you identify it)</label>");
        builder.OpenComponent<InputText>(6);
        builder.AddComponentParameter(7, "id", "AddressNickname");
        builder.AddComponentParameter(8, "type", "text");
        builder.AddComponentParameter(9, nameof(InputText.Value), AddressBook!.Type);
        builder.AddComponentParameter(10, nameof(InputText.ValueChanged), EventCallback.Factory.Create<string>(this, value => AddressBook!.Type = value));
        builder.AddComponentParameter(11, nameof(InputText.ValueExpression), (Expression<Func<string>>)(() => AddressBook!.Type));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(12);
        builder.AddComponentParameter(13, nameof(ValidationMessage<string>.For), (Expression<Func<string>>)(() => AddressBook!.Type));
        builder.CloseComponent();
        builder.CloseElement();
        // The lookup receives the current Address and replaces AddressBook.Address with each
        // AddressDTO it raises. ShowCountryCode is passed as true.
        builder.OpenComponent<_PostcodeLookup>(14);
        builder.AddComponentParameter(15, "ShowCountryCode", true);
        builder.AddComponentParameter(16, "Address", AddressBook!.Address);
        builder.AddComponentParameter(17, "AddressChanged", EventCallback.Factory.Create<AddressDTO>(this, value => AddressBook!.Address = value));
        builder.AddComponentReferenceCapture(18, component => _postcodeLookup = (_PostcodeLookup)component);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "grid-x");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "cell small-6");
        builder.OpenElement(23, "a");
        builder.AddAttribute(24, "class", "button secondary");
        // An anchor rather than a button, so clicking it does not submit the form. It closes with
        // false and runs no validation.
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClose.InvokeAsync(false)));
        builder.AddContent(26, "Cancel");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "<div class=\"cell small-6 text-right\"><button class=\"button primary\" type=\"submit\">Save Address</button></div>");
        builder.CloseElement();

        builder.OpenComponent<ValidationSummary>(28);
        builder.CloseComponent();
    }

    /// <summary>
    /// EditForm has already validated the annotated fields. The lookup's check is separate, and a
    /// false result stops here without notifying the parent.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        if (_postcodeLookup!.Validate() == false) return;
        await OnClose.InvokeAsync(true);
    }

    private void HandleInvalidSubmit()
    {
        // The result is ignored because the form is already invalid. The call only makes the
        // lookup display its validation state.
        _postcodeLookup!.Validate();
    }
}
