/*
 * Renders a change-password form that collects the old and new password into a
 * ChangePasswordRequestDTO. EditForm validates the model through DataAnnotationsValidator and
 * calls HandleValidSubmit only when validation passes. The service's boolean result picks a
 * success or error toast. _saving blocks a second submit while the request is pending and switches
 * the button label to "Changing...".
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using FluentValidation;

namespace DORRIMEX.CMS.Shared.UI.Components.Account
{
    public class _ChangePassword : ComponentBase
    {
        [Inject] IConfiguration Configuration { get; set; }
        [Inject] IModalService ModalService { get; set; }
        [Inject] IToastService ToastService { get; set; }
        [Inject] IAccountService AccountService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The form's model. It is set at declaration and never replaced, so typed values stay in
        /// place after a submit, whatever the outcome.
        /// </summary>
        ChangePasswordRequestDTO _form = new ChangePasswordRequestDTO();

        /// <summary>
        /// Set only for the duration of the service call. It feeds both the button label and the
        /// guard in HandleValidSubmit.
        /// </summary>
        bool _saving;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddMarkupContent(1, "<div class=\"widget-header\"><div class=\"grid-x\"><div class=\"cell shrink icon\"><i class=\"fas fa-unlock-alt\"></i></div>\r\n            <div class=\"cell auto text\"><h2>Change Password</h2></div>\r\n            <div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div></div></div> \r\n    ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content");

            // _form is never reassigned here, so this branch always renders.
            if (_form != null)
            {
                builder.OpenComponent<EditForm>(4);
                builder.AddComponentParameter(5, "Model", _form);
                builder.AddComponentParameter(6, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                // The fragment receives the EditContext but does not use it. The inputs read and
                // write _form directly.
                builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(8);
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(9, "\r\n\r\n                ");

                    formBuilder.OpenElement(10, "div");
                    formBuilder.AddAttribute(11, "class", "form-group");
                    formBuilder.AddMarkupContent(12, "<label for=\"password\">Original Password</label>\r\n                    ");
                    formBuilder.OpenComponent<_PasswordInput>(13);
                    // _PasswordInput gets the current value in and reports edits through
                    // PasswordChanged. Without the callback below, the model would keep its old
                    // value and validation would check that instead.
                    formBuilder.AddComponentParameter(14, "Password", _form.OldPassword);
                    formBuilder.AddComponentParameter(15, "PasswordChanged", EventCallback.Factory.Create<string>(this, value => _form.OldPassword = value));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(16, "\r\n                    ");
                    formBuilder.OpenComponent<ValidationMessage<string>>(17);
                    // The For expression ties this message to the OldPassword field in the
                    // EditContext, so only that field's errors show under this input.
                    formBuilder.AddComponentParameter(18, "For", (Expression<Func<string>>)(() => _form.OldPassword));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(19, "\r\n\r\n                ");

                    formBuilder.OpenElement(20, "div");
                    formBuilder.AddAttribute(21, "class", "form-group");
                    formBuilder.AddMarkupContent(22, "<label for=\"new-password\">New Password <i>(Your password must be at least 8 characters in length)</i></label>\r\n                    ");
                    formBuilder.OpenComponent<_PasswordInput>(23);
                    formBuilder.AddComponentParameter(24, "Password", _form.NewPassword);
                    formBuilder.AddComponentParameter(25, "PasswordChanged", EventCallback.Factory.Create<string>(this, value => _form.NewPassword = value));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(26, "\r\n                    ");
                    formBuilder.OpenComponent<ValidationMessage<string>>(27);
                    // Same pairing for NewPassword. The eight-character rule in the label is not
                    // checked here, so any length limit comes from the model's validation.
                    formBuilder.AddComponentParameter(28, "For", (Expression<Func<string>>)(() => _form.NewPassword));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(29, "\r\n\r\n                ");

                    formBuilder.OpenElement(30, "div");
                    formBuilder.AddAttribute(31, "class", "grid-x");
                    formBuilder.OpenElement(32, "div");
                    formBuilder.AddAttribute(33, "class", "cell small-12 text-right");
                    formBuilder.OpenElement(34, "button");
                    formBuilder.AddAttribute(35, "type", "submit");
                    // The disabled class does not stop a submit button from firing, so the real
                    // block is the _saving check in HandleValidSubmit.
                    formBuilder.AddAttribute(36, "class", "button " + (_saving ? "disabled" : ""));
                    if (_saving)
                        formBuilder.AddMarkupContent(37, "<span>Changing...</span>");
                    else
                        formBuilder.AddMarkupContent(38, "<span>Change Password</span>");
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.AddMarkupContent(39, "\r\n                ");

                    // Repeats every validation message together below the button, in addition to
                    // the per-field messages above.
                    formBuilder.OpenComponent<ValidationSummary>(40);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        async Task HandleValidSubmit()
        {
            // A second submit that arrives while a request is pending returns at once.
            if (_saving) return;

            _saving = true;

            // Only a bool comes back, so a failure gets one generic message that does not say why.
            var response = await AccountService.ChangePassword(_form);

            if (response)
            {
                ToastService.ShowToast("Password Successfully Changed");
            }
            else
            {
                ToastService.ShowToast("Failed to change your password. Could be your original password is wrong. Please check and try again", ToastLevel.Error);
            }

            _saving = false;
            // Requests a render so the button returns to "Change Password" once _saving is
            // cleared.
            StateHasChanged();
        }
    }
}
