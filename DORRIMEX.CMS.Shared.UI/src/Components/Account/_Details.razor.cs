/*
 * Renders an account-details form inside a section widget and saves it through the account
 * service. The form binds directly to the cascaded AccountInfo, so each input writes straight into
 * that object. When AccountInfo is null, only the header and an empty content div render. A valid
 * submit calls HandleValidSubmit, which saves that same object and shows the outcome as a toast.
 * BuildDetailsForm lays out the fields, and AddTextField puts each plain text input in its own
 * region so the caller's sequence numbers stay fixed.
 */
using System.Linq.Expressions;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _Details : ComponentBase
{
    /// <summary>
    /// Supplied by an ancestor CascadingValue rather than as a normal parameter. It is the model
    /// the form edits in place, and a null value suppresses the form entirely.
    /// </summary>
    [CascadingParameter]
    public AccountInfoDTO? AccountInfo { get; set; }
    /// <summary>
    /// Re-entry guard: it is set while a save is awaited, so a second submit in that window returns
    /// without saving twice.
    /// </summary>
    private bool _saving = false;

    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;
    [Inject] private IToastService ToastService { get; set; } = default!;
    [Inject] private IAccountService AccountService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddMarkupContent(1, "<div class=\"widget-header\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-id-card\"></i></div><div class=\"cell auto text\"><h2>My Details</h2></div><div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div>");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "content");
        // BuildDetailsForm dereferences AccountInfo with the null-forgiving operator, so the form
        // is opened only when a model exists.
        if (AccountInfo != null)
        {
            builder.OpenComponent<EditForm>(4);
            builder.AddComponentParameter(5, nameof(EditForm.Model), AccountInfo);
            builder.AddComponentParameter(6, nameof(EditForm.OnValidSubmit), EventCallback.Factory.Create<EditContext>(this, new Func<Task>(HandleValidSubmit)));
            // The EditContext argument is ignored. The fragment returns BuildDetailsForm as a
            // method group, and that method reads AccountInfo directly.
            builder.AddComponentParameter(7, nameof(EditForm.ChildContent), (RenderFragment<EditContext>)(context => BuildDetailsForm));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildDetailsForm(RenderTreeBuilder builder)
    {
        // Placed inside the EditForm so that data-annotation attributes on AccountInfo drive the
        // ValidationMessage and ValidationSummary components below.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "form-group");
        builder.AddMarkupContent(3, "<label for=\"title\">Title</label>");
        builder.OpenComponent<InputSelect<string>>(4);
        builder.AddComponentParameter(5, "id", "title");
        builder.AddComponentParameter(6, nameof(InputSelect<string>.Value), AccountInfo!.Title);
        builder.AddComponentParameter(7, nameof(InputSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => AccountInfo!.Title = value));
        // ValueExpression lets both this input and the later ValidationMessage identify the same
        // field, AccountInfo.Title, in the EditContext, which is how per-field errors are matched
        // to it.
        builder.AddComponentParameter(8, nameof(InputSelect<string>.ValueExpression), (Expression<Func<string>>)(() => AccountInfo!.Title));
        builder.AddComponentParameter(9, nameof(InputSelect<string>.ChildContent), (RenderFragment)(options =>
        {
            // The first option carries an empty value and serves as the unselected placeholder
            // ahead of the fixed list of titles.
            options.AddMarkupContent(0, "<option value>Select...</option><option>Dame</option><option>Dr</option><option>Lady</option><option>Lord</option><option>Miss</option><option>Mr</option><option>Mrs</option><option>Ms</option><option>Rev</option><option>Sir</option>");
        }));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(10);
        builder.AddComponentParameter(11, nameof(ValidationMessage<string>.For), (Expression<Func<string>>)(() => AccountInfo!.Title));
        builder.CloseComponent();
        builder.CloseElement();

        // Sequence numbers 12 and 13 identify each region in this builder, and the numbers inside
        // AddTextField restart from 0 within each region.
        AddTextField(builder, 12, "firstName", "text", "First Name", AccountInfo!.Firstname, value => AccountInfo!.Firstname = value, () => AccountInfo!.Firstname);
        AddTextField(builder, 13, "surname", "text", "Surname", AccountInfo!.Surname, value => AccountInfo!.Surname = value, () => AccountInfo!.Surname);

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "form-group");
        builder.AddMarkupContent(16, "<label for=\"dob\">Date of Birth</label>");
        builder.OpenComponent<InputDate<DateTime?>>(17);
        builder.AddComponentParameter(18, "id", "dob");
        builder.AddComponentParameter(19, nameof(InputDate<DateTime?>.Value), AccountInfo!.DateOfBirth);
        builder.AddComponentParameter(20, nameof(InputDate<DateTime?>.ValueChanged), EventCallback.Factory.Create<DateTime?>(this, value => AccountInfo!.DateOfBirth = value));
        builder.AddComponentParameter(21, nameof(InputDate<DateTime?>.ValueExpression), (Expression<Func<DateTime?>>)(() => AccountInfo!.DateOfBirth));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<DateTime?>>(22);
        builder.AddComponentParameter(23, nameof(ValidationMessage<DateTime?>.For), (Expression<Func<DateTime?>>)(() => AccountInfo!.DateOfBirth));
        builder.CloseComponent();
        builder.CloseElement();

        // Same region pattern with numbers 24 and 25. Only the type argument differs, and it is
        // passed through to the rendered input as email or tel.
        AddTextField(builder, 24, "email", "email", "Email Address (Changing this will change the email you login with)", AccountInfo!.Email, value => AccountInfo!.Email = value, () => AccountInfo!.Email);
        AddTextField(builder, 25, "contactNo", "tel", "Main Contact Number (mobile preferred)", AccountInfo!.MainPhone, value => AccountInfo!.MainPhone = value, () => AccountInfo!.MainPhone);

        // A plain submit button: pressing it makes EditForm validate the model and, only if the
        // model is valid, invoke HandleValidSubmit.
        builder.AddMarkupContent(26, "<div class=\"grid-x\"><div class=\"cell small-12 text-right\"><button type=\"submit\" class=\"button\"><span>Save Changes</span></button></div></div>");
        builder.OpenComponent<ValidationSummary>(27);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a labelled InputText and its ValidationMessage inside a region opened at the
    /// caller's sequence number, so the inner numbers 0 to 12 stay fixed across calls. setValue
    /// writes back into the model, and valueExpression is shared by the input and the message so
    /// both refer to the same field.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string type, string label, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", id);
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.OpenComponent<InputText>(5);
        builder.AddComponentParameter(6, "id", id);
        builder.AddComponentParameter(7, "type", type);
        builder.AddComponentParameter(8, nameof(InputText.Value), value);
        builder.AddComponentParameter(9, nameof(InputText.ValueChanged), EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(10, nameof(InputText.ValueExpression), valueExpression);
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(11);
        builder.AddComponentParameter(12, nameof(ValidationMessage<string>.For), valueExpression);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// EditForm calls this only after validation passes.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        if (_saving == true) return;
        _saving = true;
        // SaveAccount receives the same AccountInfo instance the inputs have been writing into,
        // and its boolean result chooses between the success toast and the error toast.
        if (await AccountService.SaveAccount(AccountInfo))
            ToastService.ShowToast("Details Saved");
        else
            ToastService.ShowToast("Error Saving Details", ToastLevel.Error);
        // Cleared after the toast in both branches, after which StateHasChanged re-renders the
        // form.
        _saving = false;
        StateHasChanged();
    }
}
