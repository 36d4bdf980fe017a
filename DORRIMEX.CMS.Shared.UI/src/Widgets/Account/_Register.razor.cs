/*
 * Renders a registration form by hand through RenderTreeBuilder, binds it to a RegisterRequestDTO
 * through an EditContext, and creates an account when the form is submitted. OnInitializedAsync
 * prepares the model, loads contact preferences into the Widget, and works out a local return URL
 * from the query string. BuildRenderTree shows only a loading placeholder off the browser
 * platform, and shows the form only once the edit context exists. On submit, the _adding flag
 * blocks repeat submits and the captured FluentValidation validator checks the model.
 * HandleValidSubmit then copies the consent choices from the Widget into the request, calls the
 * account service, and either shows an error or navigates to the return URL.
 */
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Blazored.FluentValidation;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Account;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using CmsWidgets = DORRIMEX.CMS.Common.Widgets;
using CommonComponents = DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Account;

public class _Register : ComponentBase
{
    [Inject]
    private IStringLocalizer<_Register> L { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IAccountService AccountService { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Parameter]
    public RegisterInfo Widget { get; set; }

    private RegisterRequestDTO formModel = new RegisterRequestDTO();

    private FluentValidationValidator _fluentValidationValidator;

    public EditContext _editContext { get; set; }

    private string _returnUrl { get; set; } = "";

    private bool _adding;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // On any platform other than "Browser", only the loading component and an empty progress
        // text are emitted, and the form is never built.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
        {
            builder.OpenComponent<CommonComponents._Loading>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "<div class=\"loading-progress-text\"></div>");
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "register-account-page");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-container");

        // _editContext is assigned in OnInitializedAsync before its first await, so this guard
        // only keeps the form out of renders that happen earlier than that.
        if (formModel != null && _editContext != null)
        {
            builder.OpenComponent<EditForm>(6);
            builder.AddComponentParameter(7, "EditContext", _editContext);
            builder.AddComponentParameter(8, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            // The EditContext passed in is ignored. BuildForm reads formModel directly, so every
            // render reflects the current model values.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentValidationValidator>(0);
        // Captures the validator instance that OnSubmit calls. The field stays null until this
        // fragment has rendered once.
        builder.AddComponentReferenceCapture(1, value => _fluentValidationValidator = (FluentValidationValidator)value);
        builder.CloseComponent();
        builder.OpenComponent<ValidationSummary>(2);
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid-x grid-margin-x");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "cell small-12 large-6");

        // Personal details
        builder.OpenElement(7, "section");
        // The helper methods number their frames from 0. Each region gives a helper call its own
        // sequence scope, so those numbers cannot clash with this method's numbers.
        builder.OpenRegion(8);
        AddSectionTitle(builder, "fa fa-id-card", L["PersonalInfoTitle"].Value);
        builder.CloseRegion();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "content");

        builder.OpenRegion(11);
        // AddInputText binds the value, the setter and the field expression for a string property.
        // The same expression also keys the field's ValidationMessage.
        AddFormGroup(builder, "firstName", "FirstNameLabel", input =>
            AddInputText(input, "firstName", "text", formModel.FirstName, value => formModel.FirstName = value, () => formModel.FirstName));
        builder.CloseRegion();

        builder.OpenRegion(12);
        AddFormGroup(builder, "surname", "LastNameLabel", input =>
            AddInputText(input, "surname", "text", formModel.Surname, value => formModel.Surname = value, () => formModel.Surname));
        builder.CloseRegion();

        builder.OpenRegion(13);
        AddFormGroup(builder, "contactNo", "PhoneLabel", input =>
            AddInputText(input, "contactNo", "tel", formModel.ContactNumber, value => formModel.ContactNumber = value, () => formModel.ContactNumber));
        builder.CloseRegion();

        builder.OpenRegion(14);
        AddFormGroup(builder, "dob", "DobLabel", input =>
        {
            // The date is wired inline because AddInputText handles only strings. DateOfBirth is
            // nullable and set to null during init, so the input starts empty.
            input.OpenComponent<InputDate<DateTime?>>(0);
            input.AddComponentParameter(1, "id", "dob");
            input.AddComponentParameter(2, "Value", formModel.DateOfBirth);
            input.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => formModel.DateOfBirth = value));
            input.AddComponentParameter(4, "ValueExpression", (Expression<Func<DateTime?>>)(() => formModel.DateOfBirth));
            input.CloseComponent();
            AddValidationMessage(input, 5, () => formModel.DateOfBirth);
        });
        builder.CloseRegion();

        builder.OpenRegion(15);
        AddFormGroup(builder, "email", "EmailLabel", input =>
            AddInputText(input, "email", "email", formModel.Email, value => formModel.Email = value, () => formModel.Email));
        builder.CloseRegion();

        builder.OpenRegion(16);
        AddFormGroup(builder, "password", "PasswordLabel", input =>
        {
            // _PasswordInput is bound only through Password and PasswordChanged, with no field
            // expression. Its validation message is therefore added separately here, keyed to
            // formModel.Password.
            input.OpenComponent<_PasswordInput>(0);
            input.AddComponentParameter(1, "Password", formModel.Password);
            input.AddComponentParameter(2, "PasswordChanged", EventCallback.Factory.Create<string>(this, value => formModel.Password = value));
            input.CloseComponent();
            AddValidationMessage(input, 3, () => formModel.Password);
        });
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();

        // Address
        builder.OpenElement(17, "section");
        builder.OpenRegion(18);
        AddSectionTitle(builder, "fas fa-address-book", L["Your Address"].Value);
        builder.CloseRegion();
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "content");
        // The lookup hands back a whole AddressDTO through AddressChanged. That replaces
        // formModel.Address, and on the next render the new country decides whether the DNI
        // section appears.
        builder.OpenComponent<_PostcodeLookup>(21);
        builder.AddComponentParameter(22, "Address", formModel.Address);
        builder.AddComponentParameter(23, "AddressChanged", EventCallback.Factory.Create<AddressDTO>(this, value => formModel.Address = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Spanish identity number
        if (formModel?.Address?.Country?.ISO3 == "ESP")
        {
            // This section appears only while the address country's ISO3 code is "ESP".
            // PassportNumber keeps whatever was typed, even if the country later changes and the
            // section is hidden.
            builder.OpenElement(24, "section");
            builder.AddMarkupContent(25, "<h2><i class=\"fas fa-passport\"></i> <span>DNI / NIF</span></h2>");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "content");
            builder.OpenRegion(28);
            AddInputText(builder, "dni", "text", formModel.PassportNumber, value => formModel.PassportNumber = value, () => formModel.PassportNumber);
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        // Contact preferences
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "cell small-12 large-6");
        // Receives the same Widget instance whose option lists OnInitializedAsync fills and
        // HandleValidSubmit later reads back.
        builder.OpenComponent<_ContactPreferences>(31);
        builder.AddComponentParameter(32, "Widget", Widget);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Footer
        builder.OpenElement(33, "section");
        builder.AddAttribute(34, "class", "footer");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "content");
        builder.OpenComponent<ValidationSummary>(37);
        builder.CloseComponent();
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "grid-x grid-margin-x");

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "cell small-12 medium-3 text-center medium-text-left");
        builder.OpenElement(42, "button");
        builder.AddAttribute(43, "type", "submit");
        // While _adding is true, "disabled" only adds a CSS class and the button stays a submit
        // button. The _adding check in OnSubmit is what stops a second submission.
        builder.AddAttribute(44, "class", "button large primary " + (_adding ? "disabled" : ""));
        builder.OpenElement(45, "span");
        builder.AddContent(46, _adding ? L["AccountCreating"].Value : L["CreateButton"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "cell small-12 medium-9");
        builder.OpenElement(49, "p");
        // Casting to MarkupString inserts the localized text as HTML without escaping it. This
        // lets the resource string carry markup such as links.
        builder.AddContent(50, (MarkupString)L["TandCs"].ToString());
        builder.CloseElement();
        builder.OpenElement(51, "p");
        builder.AddContent(52, (MarkupString)L["PrivacyPolicy"].ToString());
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void AddSectionTitle(RenderTreeBuilder builder, string iconClass, string title)
    {
        // iconClass is interpolated straight into raw markup. Both callers pass fixed class
        // strings.
        builder.OpenElement(0, "h2");
        builder.AddMarkupContent(1, $"<i class=\"{iconClass}\"></i>");
        builder.OpenElement(2, "span");
        builder.AddContent(3, title);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The label's for attribute ties it to the control rendered by the input fragment, so the id
    /// passed here must match the id used inside the fragment.
    /// </summary>
    private void AddFormGroup(RenderTreeBuilder builder, string id, string labelKey, RenderFragment input)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", id);
        builder.AddContent(4, L[labelKey].Value);
        builder.CloseElement();
        builder.AddContent(5, input);
        builder.CloseElement();
    }

    private void AddInputText(RenderTreeBuilder builder, string id, string type, string value, Action<string> setter, Expression<Func<string>> field)
    {
        builder.OpenComponent<InputText>(0);
        builder.AddComponentParameter(1, "id", id);
        builder.AddComponentParameter(2, "type", type);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        builder.AddComponentParameter(5, "ValueExpression", field);
        builder.CloseComponent();
        AddValidationMessage(builder, 6, field);
    }

    /// <summary>
    /// Uses both sequence and sequence + 1, so the caller must leave the next number free. For
    /// example, AddInputText passes 6, which occupies 6 and 7.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<ValidationMessage<TValue>>(sequence);
        builder.AddComponentParameter(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Address and Country start as empty objects so the ISO3 check in BuildForm and the
        // postcode lookup have non-null instances to read. DoBMandatory carries the Widget's
        // RequireDob setting into the model.
        formModel.DateOfBirth = null;
        formModel.Address = new AddressDTO();
        formModel.Address.Country = new CountryDTO();
        formModel.DoBMandatory = Widget.RequireDob;
        _editContext = new EditContext(formModel);

        // If this returns null, the Widget keeps whatever option lists it already had.
        ContactPreferencesDTO? contactsInfo = await AccountService.GetContactPreferences();

        if (contactsInfo != null)
        {
            Widget.ProtectionOptions = contactsInfo.ProtectionOptions;
            Widget.MarketingOptions = contactsInfo.MarketingFlags;
            Widget.NewsletterOptions = contactsInfo.Newsletters;
        }

        // The query is lowercased before parsing, so the return URL value also comes back
        // lowercase. For example, a path of /Basket is read as /basket.
        var lowercaseQuery = System.Web.HttpUtility.ParseQueryString(new Uri(NavManager.Uri).Query.ToLower());
        _returnUrl = lowercaseQuery.Get("returnUrl");

        // A missing, empty or non-local return URL falls back to the site root, "/".
        if (string.IsNullOrEmpty(_returnUrl) || !IsLocalUrl(_returnUrl))
        {
            _returnUrl = "/";
        }
    }

    /// <summary>
    /// Resolves url against the base URI and accepts it only if the absolute result still starts
    /// with BaseUri, ignoring case. Relative paths resolve inside the base and pass. Absolute or
    /// protocol-relative URLs to another host or scheme resolve outside it and fail.
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (!Uri.TryCreate(new Uri(NavManager.BaseUri), url, out var target))
        {
            return false;
        }

        return target.AbsoluteUri.StartsWith(NavManager.BaseUri, StringComparison.OrdinalIgnoreCase);
    }

    private async Task OnSubmit()
    {
        // Re-entry guard: while a submission is in progress, further clicks return immediately.
        if (_adding)
        {
            return;
        }

        _adding = true;

        // If validation fails, _adding is reset so the user can correct the form and submit again.
        var isValid = await _fluentValidationValidator.ValidateAsync();

        if (!isValid)
        {
            _adding = false;
            return;
        }

        // _adding stays true throughout HandleValidSubmit. It is reset only on failure, because
        // success navigates away.
        await HandleValidSubmit();
    }

    private async Task HandleValidSubmit()
    {
        formModel.ProtectionOptions = Widget.ProtectionOptions;
        // Only options with Allow set contribute, and each of them needs a non-null Id, because
        // .Value is read. Both queries are lazy and run only when AddRange enumerates them.
        var allowedMarketingFlagIds = Widget.MarketingOptions.Where(a => a.Allow).Select(a => a.Id.Value);
        var allowedNewsletterIds = Widget.NewsletterOptions.Where(a => a.Allow).Select(a => a.Id.Value);

        // A fresh list replaces any earlier one, so a retry after a failed create does not pile up
        // duplicate IDs. Marketing IDs come first, then newsletter IDs, all in one MarketingFlags
        // list.
        formModel.MarketingFlags = new();
        formModel.MarketingFlags.AddRange(allowedMarketingFlagIds);
        formModel.MarketingFlags.AddRange(allowedNewsletterIds);
        var result = await AccountService.CreateAccount(formModel);

        // A null result from CreateAccount is treated as failure. The button is re-enabled so the
        // user can try again.
        if (result == null)
        {
            ToastService.ShowToast(L["CreateError"], ToastLevel.Error);
            _adding = false;
        }
        else
        {
            ToastService.ShowToast(L["CreateSuccess"], ToastLevel.Success);
            // Navigates to the return URL that OnInitializedAsync checked, which is lowercased or
            // "/".
            NavManager.NavigateTo(_returnUrl);
        }
    }
}
