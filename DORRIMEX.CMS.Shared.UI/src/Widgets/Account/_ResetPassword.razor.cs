/*
 * Lets a user set a new password from a link that carries a token in its query string.
 * OnInitializedAsync reads the token and asks the account service whether it is valid, while the
 * first render shows a loading indicator; the result then chooses between the password form and an
 * invalid-link message. Submitting the form sends the token and password to the service, which
 * returns a return URL on success or null on failure. Success swaps the form for a confirmation
 * with My Account and Return links; failure shows an error under the button.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using System.Web;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Account
{
    public class _ResetPassword : ComponentBase
    {
        [Parameter]
        public PageWidget Widget { get; set; }
        
        [Inject]
        IToastService ToastService { get; set; }
        
        [Inject]
        IAccountService AccountService { get; set; }
        
        [Inject]
        NavigationManager NavigationManager { get; set; }
        
        private string _token { get; set; }
        /// <summary>
        /// Starts true so the first render, which happens before the awaited token check finishes,
        /// shows the loader instead of the invalid-link text.
        /// </summary>
        private bool _loading { get; set; } = true;
        /// <summary>
        /// Tri-state: null while unchecked, then true or false from the token check.
        /// </summary>
        private bool? isValid;
        private string _error { get; set; } = "";
        /// <summary>
        /// Created up front so the non-null branch is taken and the form has a model to bind to.
        /// </summary>
        private VMResetPassword _model { get; set; } = new VMResetPassword();
        /// <summary>
        /// Replaced by the service's result on submit; on success it becomes the Return link's
        /// href.
        /// </summary>
        private string _returnUrl { get; set; } = "/";
        private bool? _resetSuccess;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-x align-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "cell small-12 medium-6");
            builder.OpenElement(4, "section");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "content");

            // Success is tested first, so once set it hides the form and every other state.
            if (_resetSuccess == true)
            {
                builder.AddMarkupContent(7, "<p class=\"large\">Your password has been successfully reset</p>\r\n                    ");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "grid-x");
                builder.AddMarkupContent(10, "<div class=\"cell small-6\"><a class=\"button\" href=\"/my-account\">My Account</a></div>\r\n                        ");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "cell small-6 text-right");
                builder.OpenElement(13, "a");
                builder.AddAttribute(14, "class", "button");
                builder.AddAttribute(15, "href", _returnUrl);
                builder.AddContent(16, "Return");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (_model != null)
            {
                if (_loading)
                {
                    builder.OpenComponent<_Loading>(17);
                    builder.CloseComponent();
                }
                else if (isValid == true)
                {
                    builder.OpenComponent<EditForm>(18);
                    builder.AddComponentParameter(19, "Model", _model);
                    // Created with this as receiver, so the component re-renders after the handler
                    // completes and the success or error state shows.
                    builder.AddComponentParameter(20, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                    builder.AddAttribute(21, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.AddMarkupContent(22, "<p class=\"large\">Please enter your new password</p>\r\n                            ");
                        formBuilder.OpenElement(23, "div");
                        formBuilder.AddAttribute(24, "class", "grid-x");
                        formBuilder.OpenElement(25, "div");
                        formBuilder.AddAttribute(26, "class", "cell form-group");
                        formBuilder.AddMarkupContent(27, "<label for=\"password\">Password</label>\r\n                                    ");
                        formBuilder.OpenComponent<_PasswordInput>(28);
                        formBuilder.AddComponentParameter(29, "Password", _model.Password);
                        // Changes in the input flow back into the model through this callback, a
                        // manual two-way binding of Password.
                        formBuilder.AddComponentParameter(30, "PasswordChanged", EventCallback.Factory.Create<string>(this, value => _model.Password = value));
                        formBuilder.CloseComponent();
                        formBuilder.AddMarkupContent(31, "\r\n                                    ");
                        formBuilder.OpenComponent<ValidationMessage<string>>(32);
                        // The expression ties the message to the model's Password field, so only
                        // that field's validation errors appear here.
                        formBuilder.AddComponentParameter(33, "For", (Expression<Func<string>>)(() => _model.Password));
                        formBuilder.CloseComponent();
                        formBuilder.CloseElement();
                        formBuilder.AddMarkupContent(34, "\r\n                                ");
                        formBuilder.OpenElement(35, "div");
                        formBuilder.AddAttribute(36, "class", "cell");
                        formBuilder.AddMarkupContent(37, "<button type=\"submit\" class=\"button primary\">Reset Password</button>");
                        // _error is never cleared, so after one failure it stays visible through
                        // later attempts until success swaps the form out.
                        if (!string.IsNullOrEmpty(_error))
                        {
                            formBuilder.OpenElement(38, "div");
                            formBuilder.AddAttribute(39, "class", "text-warning");
                            formBuilder.AddContent(40, _error);
                            formBuilder.CloseElement();
                        }
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                else if (isValid == false)
                {
                    builder.AddMarkupContent(41, "<p class=\"error\">Your link seems to be invalid - it might have been used or expired. Please check and try again.</p>");
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            var uri = NavigationManager.ToAbsoluteUri(NavigationManager.Uri);
            // ParseQueryString URL-decodes values: ?token=ab%2Bc gives ab+c, and a bare + becomes
            // a space. A repeated token key comes back as its values joined by commas.
            _token = HttpUtility.ParseQueryString(uri.Query).Get("token");
            // A missing or empty token is rejected locally without calling the service.
            if (string.IsNullOrEmpty(_token))
            {
                _loading = false;
                isValid = false;
                return;
            }
            // The awaited call yields to the renderer; when it returns, the framework re-renders
            // with the result.
            isValid = await AccountService.ValidateResetPasswordToken(_token);
            _loading = false;
        }

        protected async Task HandleValidSubmit()
        {
            // The service returns the URL to go back to on success and null on failure; a null
            // also overwrites the previous _returnUrl.
            _returnUrl = await AccountService.ResetPassword(_token, _model.Password);
            if (_returnUrl == null)
            {
                _error = "There has been an error while trying to reset your password. Please try again or contact us.";
            }
            else
            {
                // The toast confirms the reset, and _resetSuccess switches the next render to the
                // confirmation view.
                ToastService.ShowToast("Your password was successfully reset", ToastLevel.Success, 1, false);
                _resetSuccess = true;
            }
        }
    }
}
