/*
 * Renders a two-panel account page: a login form bound to a request model, and a registration
 * panel that links onward with the return URL. OnInitialized picks the language-specific intro
 * content and prepares the EditContext that the form renders against. Login and forgot-password
 * clicks run async handlers that set a busy flag, call the account service, and report outcomes
 * through toasts. The forgot-password dialog is a child modal whose component references are
 * captured during rendering, so the handlers can only use them after the first render.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Account;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.Blazor.Shared.UI.Components;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Components.Account;

public class _Login : ComponentBase
{
    /// <summary>
    /// The single model instance is both the EditContext target and the binding source for every
    /// input, so edits made in the form are what OnClickLogin sends.
    /// </summary>
    private LoginRequestDTO formModel = new LoginRequestDTO();
    
    [Inject] private IStringLocalizer<_Login> L { get; set; }
    [Inject] private IWebsiteService WebsiteService { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private IModalService ModalService { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IAccountService AccountService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    
    /// <summary>
    /// Filled by component reference capture in BuildRenderTree; both are null until the first
    /// render completes, and ShowForgotPasswordModal depends on them.
    /// </summary>
    private _Modal forgotPasswordModal;
    private _ForgotPassword forgotPassword;
    private LoginInfo loginInfo;
    private EditContext editContext;
    private FluentValidationValidator _fluentValidationValidator;
    /// <summary>
    /// Busy flags that switch button labels and add a "disabled" CSS class; that class is only
    /// visual, so the handlers still run when clicked.
    /// </summary>
    private bool _loggingOn;
    private bool _resettingPassword;

    /// <summary>
    /// A plain public field rather than a parameter, so it stays empty unless assigned directly, in
    /// which case OnInitialized fills it.
    /// </summary>
    public string returnUrl;
    public string error;

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff consecutive renders;
    /// each one must stay unique and constant, even inside conditional branches such as the intro
    /// blocks.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");

        if (!string.IsNullOrEmpty(loginInfo?.IntroTitle))
        {
            builder.OpenElement(2, "h1");
            builder.AddAttribute(3, "class", "intro-title");
            builder.AddContent(4, loginInfo.IntroTitle);
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(loginInfo?.IntroText))
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "intro-text");
            // MarkupString writes the intro text as raw HTML, not encoded text.
            builder.AddContent(7, new MarkupString(loginInfo.IntroText));
            builder.CloseElement();
        }

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "grid-x grid-margin-x");

        // Login panel
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "cell small-12 medium-6");
        builder.OpenElement(14, "section");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "widget-header");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "grid-x");
        builder.AddMarkupContent(19, "<div class=\"cell shrink icon\"><i class=\"fas fa-arrow-right-to-arc\"></i></div>\r\n                            ");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "cell auto text");
        builder.OpenElement(22, "h2");
        builder.AddContent(23, L["LoginTitle"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n                            ");
        builder.AddMarkupContent(25, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(26, " \r\n                    ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "content");

        if (formModel != null)
        {
            builder.OpenComponent<EditForm>(29);
            builder.AddComponentParameter(30, "EditContext", editContext);
            // The EditContext argument of the child fragment is unused; the inputs bind straight
            // to formModel through the captured field.
            builder.AddAttribute(31, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<FluentValidationValidator>(32);
                // Reassigned on every render that recreates the validator, so OnClickLogin always
                // calls the current instance.
                formBuilder.AddComponentReferenceCapture(33, value => _fluentValidationValidator = (FluentValidationValidator)value);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(34, "\r\n                                ");
                formBuilder.OpenComponent<ValidationSummary>(35);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(36, "\r\n\r\n                                ");

                formBuilder.OpenElement(37, "div");
                formBuilder.AddAttribute(38, "class", "grid-x");

                // Email
                formBuilder.OpenElement(39, "div");
                formBuilder.AddAttribute(40, "class", "cell form-group");
                formBuilder.OpenElement(41, "label");
                formBuilder.AddAttribute(42, "for", "username");
                formBuilder.AddContent(43, L["Email"].Value);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(44, "\r\n                                        ");
                formBuilder.OpenComponent<InputText>(45);
                formBuilder.AddComponentParameter(46, "id", "username");
                formBuilder.AddComponentParameter(47, "type", "text");
                formBuilder.AddComponentParameter(48, "Value", formModel.Email);
                // Value, ValueChanged and ValueExpression together form the two-way binding;
                // ValueExpression also tells ValidationMessage and the EditContext which field is
                // being changed.
                formBuilder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { formModel.Email = value; }));
                formBuilder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => formModel.Email));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(51, "\r\n                                        ");
                formBuilder.OpenComponent<ValidationMessage<string>>(52);
                formBuilder.AddComponentParameter(53, "For", (Expression<Func<string>>)(() => formModel.Email));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(54, "\r\n                                    ");

                // Password
                formBuilder.OpenElement(55, "div");
                formBuilder.AddAttribute(56, "class", "cell form-group");
                formBuilder.OpenElement(57, "label");
                formBuilder.AddAttribute(58, "for", "password");
                formBuilder.AddContent(59, L["Password"].Value);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(60, "\r\n                                    ");
                formBuilder.OpenComponent<_PasswordInput>(61);
                // Enter in the password box goes through the same login path as the button.
                formBuilder.AddComponentParameter(62, "OnEnterPressed", EventCallback.Factory.Create(this, OnEnterPressed));
                formBuilder.AddComponentParameter(63, "Password", formModel.Password);
                formBuilder.AddComponentParameter(64, "PasswordChanged", EventCallback.Factory.Create<string>(this, value => { formModel.Password = value; }));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(65, "\r\n                                        ");
                formBuilder.OpenComponent<ValidationMessage<string>>(66);
                formBuilder.AddComponentParameter(67, "For", (Expression<Func<string>>)(() => formModel.Password));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(68, "\r\n                                    ");

                // Remember me
                formBuilder.OpenElement(69, "div");
                formBuilder.AddAttribute(70, "class", "cell form-group");
                formBuilder.OpenElement(71, "label");
                formBuilder.AddAttribute(72, "for", "rememberMe");
                formBuilder.AddContent(73, L["Remember Me"].Value);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(74, "\r\n                                        ");
                formBuilder.OpenComponent<InputCheckbox>(75);
                formBuilder.AddComponentParameter(76, "id", "rememberMe");
                formBuilder.AddComponentParameter(77, "class", "large");
                formBuilder.AddComponentParameter(78, "Value", formModel.KeepLoggedIn);
                formBuilder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { formModel.KeepLoggedIn = value; }));
                formBuilder.AddComponentParameter(80, "ValueExpression", (Expression<Func<bool>>)(() => formModel.KeepLoggedIn));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(81, "\r\n                                    ");

                // Error
                formBuilder.OpenElement(82, "div");
                formBuilder.AddAttribute(83, "class", "cell");
                // Shows the last login failure inline, alongside the toast raised by OnClickLogin;
                // an empty string hides the paragraph.
                if (!string.IsNullOrEmpty(error))
                {
                    formBuilder.OpenElement(84, "p");
                    formBuilder.AddAttribute(85, "class", "error");
                    formBuilder.AddContent(86, error);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(87, "\r\n                                    ");

                // Buttons
                formBuilder.OpenElement(88, "div");
                formBuilder.AddAttribute(89, "class", "cell");
                formBuilder.OpenElement(90, "div");
                formBuilder.AddAttribute(91, "class", "grid-x");

                formBuilder.OpenElement(92, "div");
                formBuilder.AddAttribute(93, "class", "cell small-6");
                formBuilder.OpenElement(94, "a");
                // Appends "disabled" while a reset request is in progress, giving for example
                // "button secondary disabled"; otherwise the trailing space remains.
                formBuilder.AddAttribute(95, "class", "button secondary " + (_resettingPassword ? "disabled" : ""));
                formBuilder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowForgotPasswordModal));
                if (_resettingPassword)
                {
                    formBuilder.OpenElement(97, "span");
                    formBuilder.AddContent(98, L["ForgottingPasswordButtonText"].Value);
                    formBuilder.CloseElement();
                }
                else
                {
                    formBuilder.OpenElement(99, "span");
                    formBuilder.AddContent(100, L["ForgotPasswordButtonText"].Value);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(101, "\r\n                                            ");

                formBuilder.OpenElement(102, "div");
                formBuilder.AddAttribute(103, "class", "cell small-6 text-right");
                formBuilder.OpenElement(104, "a");
                // Same pattern as the forgot-password button, driven by _loggingOn.
                formBuilder.AddAttribute(105, "class", "button primary " + (_loggingOn ? "disabled" : ""));
                formBuilder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickLogin));
                if (_loggingOn)
                {
                    formBuilder.OpenElement(107, "span");
                    formBuilder.AddContent(108, L["LoggingInButtonText"].Value);
                    formBuilder.CloseElement();
                }
                else
                {
                    formBuilder.AddMarkupContent(109, "<i class=\"fas fa-arrow-right-to-arc\"></i>\r\n                                                        ");
                    formBuilder.OpenElement(110, "span");
                    formBuilder.AddContent(111, L["LoginButtonText"].Value);
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.CloseElement();

                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(112, "\r\n            ");

        // Register panel
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "cell small-12 medium-6");
        builder.OpenElement(115, "section");
        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "widget-header");
        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "class", "grid-x");
        builder.AddMarkupContent(120, "<div class=\"cell shrink icon\"><i class=\"fas fa-address-book\"></i></div>\r\n                            ");
        builder.OpenElement(121, "div");
        builder.AddAttribute(122, "class", "cell auto text");
        builder.OpenElement(123, "h2");
        builder.AddContent(124, L["RegisterTitle"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(125, "\r\n                            ");
        builder.AddMarkupContent(126, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(127, " \r\n                    ");
        builder.OpenElement(128, "div");
        builder.AddAttribute(129, "class", "content text-center");
        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "register-intro");
        if (!string.IsNullOrEmpty(loginInfo?.RegisterText))
        {
            // Server-provided register text replaces the localized fallback only when it is
            // non-empty, and is written as raw HTML.
            builder.AddContent(132, new MarkupString(loginInfo.RegisterText));
        }
        else
        {
            builder.OpenElement(133, "p");
            builder.AddContent(134, L["RegisterText"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(135, "\r\n                        ");
        builder.OpenElement(136, "a");
        // The return URL is appended unencoded, for example "login" gives
        // "/create-account?returnUrl=login".
        builder.AddAttribute(137, "href", "/create-account?returnUrl=" + returnUrl);
        builder.AddAttribute(138, "class", "button");
        builder.OpenElement(139, "span");
        builder.AddContent(140, L["RegisterButtonText"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(141, "\r\n\r\n");

        // The modal sits outside the grid; its content is the forgot-password component, whose
        // EmailAddress is read once the dialog is confirmed.
        builder.OpenComponent<_Modal>(142);
        builder.AddAttribute(143, "ChildContent", (RenderFragment)(modalBuilder =>
        {
            modalBuilder.OpenComponent<_ForgotPassword>(144);
            modalBuilder.AddComponentReferenceCapture(145, value => forgotPassword = (_ForgotPassword)value);
            modalBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(146, value => forgotPasswordModal = (_Modal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs before the first render, so editContext exists before EditForm receives it.
    /// </summary>
    protected override void OnInitialized()
    {
        // A language-keyed collection with any entries takes precedence over the single LoginInfo.
        // If the current language has no entry, TryGetValue leaves loginInfo at its default, and
        // the intro blocks are skipped while the register text falls back to localization.
        if (WebsiteService.WebPage?.Catalog?.LoginInfos?.Count > 0)
        {
            WebsiteService.WebPage?.Catalog?.LoginInfos?.TryGetValue(WebsiteService.CurrentIsoLanguage, out loginInfo);
        }
        else
        {
            loginInfo = WebsiteService.WebPage?.Catalog?.LoginInfo;
        }

        editContext = new EditContext(formModel);

        if (string.IsNullOrEmpty(returnUrl))
        {
            returnUrl = NavigationManager.ToBaseRelativePath(NavigationManager.Uri);
        }
    }

    private async Task OnEnterPressed()
    {
        await OnClickLogin();
    }

    /// <summary>
    /// Because the click callbacks are created with this component as receiver, Blazor re-renders
    /// after the returned task finishes, which is how the final _loggingOn = false and any error
    /// reach the screen.
    /// </summary>
    private async Task OnClickLogin()
    {
        // The FluentValidation validator runs first, so the fields' validation messages appear
        // before the busy state is set.
        var isValid = await _fluentValidationValidator.ValidateAsync();

        if (!isValid)
        {
            return;
        }

        // StateHasChanged is called before the awaited service call so that the "logging in" label
        // shows while the request is pending.
        _loggingOn = true;
        this.StateHasChanged();

        // if the model is valid, proceed
        if (!editContext.Validate())
        {
            _loggingOn = false;
            return;
        }

        // Clears the previous failure so a retry does not keep showing an old message.
        error = "";

        var loginResp = await AccountService.Login(formModel.Email, formModel.Password, formModel.KeepLoggedIn);

        // EmailNotConfirmed and Failed each get their own message; any other status apart from
        // Success falls through to IncorrectLogin. Success leaves error empty, so no toast is
        // raised.
        if (loginResp.LoginStatus == eLoginStatus.EmailNotConfirmed)
        {
            // The localized string is converted implicitly to its string value.
            error = L["AwaitingEmailConfirmation"];
        }
        else if (loginResp.LoginStatus == eLoginStatus.Failed)
        {
            error = L["ErrorLogin"];
        }
        else if (loginResp.LoginStatus != eLoginStatus.Success)
        {
            error = L["IncorrectLogin"];
        }

        if (!string.IsNullOrEmpty(error))
        {
            ToastService.ShowToast(error, ToastLevel.Warning);
        }

        _loggingOn = false;
    }

    /// <summary>
    /// The flag check prevents a second dialog from opening while one is pending, since the
    /// disabled class does not block clicks.
    /// </summary>
    private async Task ShowForgotPasswordModal()
    {
        if (_resettingPassword)
        {
            return;
        }
        
        _resettingPassword = true;

        // Waits until the dialog closes; a false result (cancel) resets the flag and sends
        // nothing.
        var ok = await forgotPasswordModal.DisplayDialog(L["ForgotPasswordTitle"],
            null,
            false,
            L["Request Password Reset"],
            L["Cancel"]);

        if (!ok)
        {
            _resettingPassword = false;
            return;
        }

        // The current page URI is passed along with the email read from the captured
        // _ForgotPassword child.
        var currentUri = NavigationManager.Uri;

        var success = await AccountService.RequestPasswordReset(forgotPassword.EmailAddress, currentUri);

        if (success)
        {
            ToastService.ShowToast(L["ForgotPasswordSuccess"], ToastLevel.Success);
        }
        else
        {
            ToastService.ShowToast(L["ForgotPasswordFailed"], ToastLevel.Error);
        }

        // Reset on both success and failure, so the button becomes usable again after either
        // toast.
        _resettingPassword = false;
    }
}
