/*
 * Handles a sign-in form that checks whether an email is registered, then logs in or creates an
 * account, with a separate password-reset dialog. Each action validates the bound form model and
 * sets a shared busy flag, rendering before the awaited service call and clearing the flag
 * afterwards. Login and registration map the returned status to a localized message and show it as
 * a warning toast. The reset flow keeps its own reentry flag and reads the email from a child
 * form.
 */
namespace DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor
{
    using DORRIMEX.CMS.Common.DTOs.TrackEntry;
    using DORRIMEX.CMS.Common.Interfaces;
    using DORRIMEX.CMS.Shared.UI.Components;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;

    using FluentValidation;
    using System.Threading.Tasks;
    using DORRIMEX.CMS.Common.DTOs.Shop;
    using DORRIMEX.Blazor.Shared.UI.Components;
    using DORRIMEX.CMS.Common.DTOs.Account;
    using DORRIMEX.CMS.Common.Enumerations;
    using DORRIMEX.CMS.Shared.UI.Components.Account;

    /// <summary>
    /// Code-Behind partial view.
    /// </summary>
    public partial class _Login
    {
        [Inject]
        private IStringLocalizer<_Login> L { get; set; }

        [Inject]
        private IWebsiteService WebsiteService { get; set; }

        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IAccountService AccountService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Email, Password and KeepLoggedIn on this model are read by the check, login and register
        /// handlers.
        /// </summary>
        private LoginRequestDTO formModel = new LoginRequestDTO();

        /// <summary>
        /// Both references are dereferenced by ShowForgotPasswordModal, so they must be assigned
        /// before it runs.
        /// </summary>
        private _Modal forgotPasswordModal;
        private _ForgotPassword forgotPassword;
        private bool _loggingOn = false;
        private bool _resettingPassword = false;
        /// <summary>
        /// Null before any check and after a failed check; otherwise it holds the service's true or
        /// false answer.
        /// </summary>
        private bool? _isRegistered = null;
        private string _error;
        /// <summary>
        /// Sent on registration as the Allow flag of the single data-protection option.
        /// </summary>
        private bool _allowEmailDP = false;

        /// <summary>
        /// Pressing Enter runs the same path as the login button, including its password check.
        /// </summary>
        private async Task OnEnterPressed()
        {
            await OnClickLogin();
        }

        private async Task OnClickCheck()
        {
            // A null or empty email stops here with a warning and makes no service call.
            if (string.IsNullOrEmpty(formModel.Email))
            {
                ToastService.ShowToast("Please enter your email address", ToastLevel.Warning);
                return;
            }

            _loggingOn = true;
            // Renders the busy state before the awaited call.
            StateHasChanged();
            _error = "";

            // A null result means the check failed, so an error toast is shown.
            _isRegistered = await AccountService.CheckIfRegistered(formModel.Email);
            if (!_isRegistered.HasValue)
            {
                ToastService.ShowToast("Error checking if your email is registered. Please try again or contact support.", ToastLevel.Error);
            }

            _loggingOn = false;
        }

        private async Task OnClickLogin()
        {
            // Only the password is validated here; the email is passed as it stands.
            if (string.IsNullOrEmpty(formModel.Password))
            {
                ToastService.ShowToast("Please enter your password", ToastLevel.Warning);
                return;
            }

            _loggingOn = true;
            StateHasChanged();
            _error = "";

            var result = await AccountService.Login(formModel.Email, formModel.Password, formModel.KeepLoggedIn);
            // Status mapping: AwaitingEmailConfirmation and Exception get their own messages, and
            // any other non-Success status means wrong credentials. Success leaves _error empty,
            // so no toast appears.
            if (result.LoginStatus == eLoginStatus.AwaitingEmailConfirmation)
            {
                _error = L["AwaitingEmailConfirmation"];
            }
            else if (result.LoginStatus == eLoginStatus.Exception)
            {
                _error = L["ErrorLogin"];
            }
            else if (result.LoginStatus != eLoginStatus.Success)
            {
                _error = L["IncorrectLogin"];
            }

            // A toast appears only when the mapping above set a message.
            if (!string.IsNullOrEmpty(_error))
            {
                ToastService.ShowToast(_error, ToastLevel.Warning);
            }

            _loggingOn = false;
        }

        private async Task OnClickRegister()
        {
            if (string.IsNullOrEmpty(formModel.Password))
            {
                ToastService.ShowToast("Please enter your password", ToastLevel.Warning);
                return;
            }

            _loggingOn = true;
            StateHasChanged();
            _error = "";

            // Registration reuses the login status mapping below, so a successful account creation
            // shows no message.
            var result = await AccountService.CreateAccount(new RegisterRequestDTO
            {
                Email = formModel.Email,
                Password = formModel.Password,
                ProtectionOptions = new System.Collections.Generic.List<DataProtectionOptionDTO>
                {
                    new DataProtectionOptionDTO
                    {
                        Id = 2, // Email option
                        Allow = _allowEmailDP
                    }
                }
            });

            if (result.LoginStatus == eLoginStatus.AwaitingEmailConfirmation)
            {
                _error = L["AwaitingEmailConfirmation"];
            }
            else if (result.LoginStatus == eLoginStatus.Exception)
            {
                _error = L["ErrorLogin"];
            }
            else if (result.LoginStatus != eLoginStatus.Success)
            {
                _error = L["IncorrectLogin"];
            }

            if (!string.IsNullOrEmpty(_error))
            {
                ToastService.ShowToast(_error, ToastLevel.Warning);
            }

            _loggingOn = false;
        }

        private async Task ShowForgotPasswordModal()
        {
            // Ignores repeat clicks while a reset dialog or request is already in progress.
            if (_resettingPassword) return;

            _resettingPassword = true;
            bool shouldWait = await forgotPasswordModal.DisplayDialog(L["ForgotPasswordTitle"], null, false, L["Request Password Reset"], L["Cancel"]);
            // A false dialog result ends the flow without a request and releases the reentry flag.
            if (!shouldWait)
            {
                _resettingPassword = false;
                return;
            }

            // The current page URI is sent as the reset URL template.
            string resetUrlTemplate = NavigationManager.Uri;
            bool success = await AccountService.RequestPasswordReset(forgotPassword.EmailAddress, resetUrlTemplate);
            if (success)
            {
                ToastService.ShowToast(L["ForgotPasswordSuccess"], ToastLevel.Success);
            }
            else
            {
                ToastService.ShowToast(L["ForgotPasswordFailed"], ToastLevel.Error);
            }
            // Cleared after both success and failure, so the dialog can be opened again.
            _resettingPassword = false;
        }
    }
}
