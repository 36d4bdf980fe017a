/*
 * Client-side account operations that call the server's /api/Account endpoints over HTTP and keep
 * the browser's session in step with the replies. Login and account creation post the user's
 * details, write the returned cookie string into document.cookie through JS interop, and raise an
 * authentication-state change carrying a claim built from the returned session id. LogOff writes
 * the server's reply the same way and then switches to an anonymous principal. Session, profile,
 * order and preference calls share one ClientHttpService, resolved from the service provider on
 * first use and kept in a field; GetSession, Login and LogOff pass session ids to it through
 * AddSessionToken. Every method reports a non-success status through its return value, but only
 * the methods with a try block also turn exceptions into such a value; the rest let exceptions
 * reach the caller.
 */
using DORRIMEX.CMS.Client.Services;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;

namespace DORRIMEX.CMS.Client.Service
{
    public class ClientAccountService : IAccountService
    {
        private readonly ILogger<ClientAccountService> _logger;
        private readonly HttpClient _httpClient;
        private readonly IJSRuntime _jsRuntime;
        private readonly IConfiguration _configuration;
        private readonly AuthenticationStateProvider _authenticationStateProvider;
        private readonly IServiceProvider _serviceProvider;
        private readonly IWebsiteService _websiteService;
        /// <summary>
        /// Resolved from _serviceProvider by the first method that needs it and then reused. The
        /// session id that GetSession, Login or LogOff hands to it therefore lands on the same
        /// instance the profile, order and preference calls use.
        /// </summary>
        private ClientHttpService _clientHttpService;
        /// <summary>
        /// Principal with no identities, pushed to the authentication provider on LogOff so the app
        /// sees an unauthenticated user.
        /// </summary>
        private ClaimsPrincipal anonymousState = new();

        /// <summary>
        /// ClientHttpService is not injected here; it is fetched from serviceProvider on first use.
        /// </summary>
        public ClientAccountService(HttpClient httpClient, IJSRuntime jSRuntime, IConfiguration configuration,
            AuthenticationStateProvider authenticationStateProvider, IServiceProvider serviceProvider,
            ILogger<ClientAccountService> logger, IWebsiteService websiteService)
        {
            _jsRuntime = jSRuntime;
            _configuration = configuration;
            _httpClient = httpClient;
            _authenticationStateProvider = authenticationStateProvider;
            _serviceProvider = serviceProvider;
            _logger = logger;
            _websiteService = websiteService;
        }

        #region Private Methods

        /// <summary>
        /// Reads the Session-Id cookie through ReadCookies and parses it as a Guid. A missing
        /// cookie, or a value that is not a Guid such as "abc", yields Guid.Empty, which GetSession
        /// still hands on to ClientHttpService.
        /// </summary>
        private async Task<Guid> GetSessionIdFromCookie()
        {
            var cookies = await ReadCookies();
            var sessionId = Guid.Empty;

            if (cookies.TryGetValue("Session-Id", out string stringSessionId) && Guid.TryParse(stringSessionId, out var guid))
            {
                sessionId = guid;
            }

            return sessionId;
        }

        /// <summary>
        /// Applies a server reply in the browser. The Cookie string is serialized as a JSON string
        /// literal, so the eval'd text is a valid JavaScript assignment; a null Cookie assigns an
        /// empty string. A principal with one claim (type ClaimId, value SessionId) is then pushed
        /// to the authentication provider. The cast requires the registered provider to be
        /// ClientAuthenticationStateProvider, or an InvalidCastException is thrown. Only
        /// LoginStatus is copied into the returned DTO, so the session id and cookie are not passed
        /// back.
        /// </summary>
        private async Task<LoginResponseDTO> PerformLogin(LoginResponseDTO result)
        {
            await _jsRuntime.InvokeVoidAsync("eval", $"document.cookie={JsonSerializer.Serialize(result.Cookie ?? string.Empty)}");
            
            var claims = new List<Claim>()
            { 
                new Claim(result.ClaimId, result.SessionId.ToString())
            };

            var identityUser = new ClaimsIdentity(claims, "CALRENO Authentication Type");
            var newUserState = new ClaimsPrincipal(identityUser);
            ((ClientAuthenticationStateProvider)_authenticationStateProvider).NotifyAuthenticationChange(new AuthenticationState(newUserState));

            return new LoginResponseDTO { LoginStatus = result.LoginStatus };
        }

        #endregion

        #region v3.0 methods

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<LoginResponseDTO?> CreateAccount(RegisterRequestDTO requestDTO)
        {
            // A success reply with a body is applied through PerformLogin, so the caller receives
            // only its LoginStatus. A failure status, a null body or an exception all give null.
            // Unlike Login, no session id is handed to ClientHttpService here.
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/CreateAccount", JsonContent.Create(requestDTO));

                if (response is not null && response.IsSuccessStatusCode)
                {
                    LoginResponseDTO? result = await response.Content.ReadFromJsonAsync<LoginResponseDTO>();

                    if(result is not null)
                    {
                        return await PerformLogin(result);
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CreateAccount has failed");
                return null;
            }
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<LoginResponseDTO?> GetSession(string lang = "")
        {
            // Hands ClientHttpService the id from the Session-Id cookie (Guid.Empty when absent)
            // before the request. On success it replaces that id with the SessionId the server
            // returns and writes the returned cookie string into document.cookie. The query's
            // language comes from _websiteService.CurrentIsoLanguage. A failure status, a null
            // body or any exception gives null.
            try
            {
                var sessionId = await GetSessionIdFromCookie();

                if (_clientHttpService is null)
                {
                    _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
                }

                _clientHttpService.AddSessionToken(sessionId);

                HttpResponseMessage? response = await _httpClient.GetAsync($"/api/Account/GetSession?lang={_websiteService.CurrentIsoLanguage}");

                if (response is null || !response.IsSuccessStatusCode)
                {
                    return null;
                }

                var session = await response.Content.ReadFromJsonAsync<LoginResponseDTO>();

                if (session is null)
                {
                    return null;
                }
                else
                {
                    _clientHttpService.AddSessionToken(session.SessionId);
                    await _jsRuntime.InvokeVoidAsync("eval", $"document.cookie={JsonSerializer.Serialize(session.Cookie ?? string.Empty)}");
                    return session;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Check Session has failed");
                return null;
            }           
        }

        /// <summary>
        /// Reads document.cookie through eval and parses it into name/value pairs; a null or blank
        /// string gives an empty dictionary. Example: "a=1; b=x=y; a=2; flag" yields a="1" and
        /// b="x=y".
        /// </summary>
        private async Task<Dictionary<string, string>> ReadCookies()
        {
            var cookies = await _jsRuntime.InvokeAsync<string>("eval", "document.cookie");

            if(string.IsNullOrWhiteSpace(cookies))
            {
                return [];
            }

            // A pair without '=' is skipped, a value is split only at its first '=', and for a
            // repeated name the first occurrence is kept.
            return cookies.Split(';').Select(item => item.Split('=', 2)).Where(s => s.Length == 2)
                .GroupBy(s => s[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
        }

        /// <summary>
        /// Any non-success status is reported as bad_password without reading the body. Any
        /// exception is reported as error, including the one raised when the body deserializes to
        /// null and SessionId is read. On success the returned SessionId goes to ClientHttpService
        /// before PerformLogin writes the cookie and updates the authentication state.
        /// </summary>
        public async Task<LoginResponseDTO> Login(string username, string password, bool keepLoggedIn)
        {
            try
            {
                var requestDTO = new LoginRequestDTO { Email = username, Password = password, KeepLoggedIn = keepLoggedIn };
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/LogIn", JsonContent.Create(requestDTO));

                if(response == null || !response.IsSuccessStatusCode)
                {
                    return new LoginResponseDTO { LoginStatus = eLoginStatus.bad_password };
                }

                var result = await response.Content.ReadFromJsonAsync<LoginResponseDTO>()!;

                if (_clientHttpService is null)
                {
                    _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
                }

                _clientHttpService.AddSessionToken(result.SessionId);

                return await PerformLogin(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Login has failed");
                return new LoginResponseDTO { LoginStatus = eLoginStatus.error };
            }  
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool?> CheckIfRegistered(string email)
        {
            // The email is posted as a bare JSON string. There are three outcomes: true or false
            // as read from the reply body, or null when the status is a failure or the call
            // throws. This lets callers tell "unknown" apart from "not registered".
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/CheckIfRegistered", JsonContent.Create(email));

                if (response == null || !response.IsSuccessStatusCode)
                {
                    return null;
                }

                var registered = await response.Content.ReadFromJsonAsync<bool>();

                return registered;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CheckIfRegistered has failed");
                return null;
            }
        }

        /// <summary>
        /// Converted to Http
        /// </summary>
        public async Task<string?> LogOff(bool? allSessions)
        {
            // Returns null on success and a user-facing message on failure. On success the reply
            // body is written as document.cookie, ClientHttpService gets a fresh random Guid in
            // place of the old session id, and the anonymous principal is pushed to the
            // authentication provider. A failure status returns before any of these steps, leaving
            // cookie, token and state unchanged.
            try
            {
                var requestDTO = new LogoutRequestDTO { AllSessions = allSessions };
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/LogOff", JsonContent.Create(requestDTO));

                if (response == null || !response.IsSuccessStatusCode)
                {
                    return $"An error has occurred while trying to logout. Please try again later.";
                }

                string? result = await response.Content.ReadAsStringAsync()!;

                await _jsRuntime.InvokeVoidAsync("eval", $"document.cookie={JsonSerializer.Serialize(result ?? string.Empty)}");

                if (_clientHttpService is null)
                {
                    _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
                }

                _clientHttpService.AddSessionToken(Guid.NewGuid());
                ((ClientAuthenticationStateProvider)_authenticationStateProvider).NotifyAuthenticationChange(new AuthenticationState(anonymousState));

                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Logout has failed");
                return $"An error has occurred while trying to logout. Please try again later.";
            }
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> RequestPasswordReset(string emailAddress, string returnUrl)
        {
            // Only the status code is checked and the reply body is ignored; both a failure status
            // and an exception give false.
            try
            {
                var requestDTO = new PasswordResetRequestDTO
                {
                    EmailAddress = emailAddress,
                    ReturnUrl = returnUrl
                };

                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/RequestPasswordReset", JsonContent.Create(requestDTO));

                if (response == null || !response.IsSuccessStatusCode)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SendPasswordResetMessage has failed");
                return false;
            }
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<string?> ResetPassword(string resetToken, string password)
        {
            // On success the reply body is returned as a raw string, not parsed as JSON. A failure
            // status and an exception both give null, so callers cannot tell them apart.
            try
            {
                var requestDTO = new ResetPasswordDTO { Password = password, ResetToken = resetToken };
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/ResetPassword", JsonContent.Create(requestDTO));

                if (response == null || !response.IsSuccessStatusCode)
                {
                    return null;
                }

                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ResetPassword has failed");
                return null;
            }
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> ValidateResetPasswordToken(string resetToken)
        {
            // The token is posted as a bare JSON string and judged valid purely by a success
            // status; the body is not read.
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync($"/api/Account/ValidateResetPasswordToken", JsonContent.Create(resetToken));

                if (response == null || !response.IsSuccessStatusCode)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ValidateResetPasswordToken has failed");
                return false;
            }
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> UpdateDataProtectionOption(int id, bool allow)
        {
            // Sends a PUT with id in the path and the bare boolean as the body. A failure status
            // gives false; with no try block, an exception from resolving the service or sending
            // the request reaches the caller.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.PutAsync($"/api/Account/DataProtection/{id}", JsonContent.Create(allow));
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region v2.01 methods

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<AccountInfoDTO?> GetAccount()
        {
            // Resolves the shared ClientHttpService if needed, reads a success reply as JSON and
            // returns null for any other status. Exceptions are not caught here.
            if(_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.GetAsync("/api/Account/Profile");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<AccountInfoDTO>();
            }

            return null;
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> SaveAccount(AccountInfoDTO account)
        {
            // Posts to the same Profile path that GetAccount reads with GET. The result only says
            // whether the status was a success.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.PostAsync("/api/Account/Profile", JsonContent.Create(account));
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> ChangePassword(ChangePasswordRequestDTO request)
        {
            // Success is judged only by the status code; no reason for a failure is passed back to
            // the caller.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.PostAsync("/api/Account/ChangePassword", JsonContent.Create(request));
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<ContactPreferencesDTO?> GetContactPreferences()
        {
            // Reads from the path that SaveContactPreferences posts to, returning null for a
            // failure status.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.GetAsync("/api/Account/ContactPreferences");
            if(response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<ContactPreferencesDTO>();
            }

            return null;
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> AccountAddressUsed(string email)
        {
            // The && short-circuits, so a failure status gives false without reading the body. A
            // false result therefore means either "not used" or "request failed".
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.PostAsync("/api/Account/AccountAddressUsed", JsonContent.Create(email));
            return response.IsSuccessStatusCode && await response.Content.ReadFromJsonAsync<bool>();
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<PaymentReceiptDTO?> GetPaymentReceipt(Guid orderId)
        {
            // Goes through the injected HttpClient rather than ClientHttpService, so the shared
            // instance is not resolved here. orderId is placed in the path in Guid's default
            // hyphenated format, and exceptions are not caught.
            var response = await _httpClient.GetAsync($"/api/Account/PaymentReceipt/{orderId}");
            if (response == null || !response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<PaymentReceiptDTO>();
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<ListDTO<OrderInfoDTO>?> GetOrders(int index)
        {
            // index is placed in the path as given, with no range check; a failure status gives
            // null.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.GetAsync($"/api/Account/Orders/{index}");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<ListDTO<OrderInfoDTO>>();
            }

            return null;
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<ListDTO<VoucherInfoDTO>?> GetVouchers(int index)
        {
            // Mirrors GetOrders against the Vouchers path, returning a ListDTO of VoucherInfoDTO
            // or null.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.GetAsync($"/api/Account/Vouchers/{index}");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<ListDTO<VoucherInfoDTO>>();
            }

            return null;
        }


        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<List<CreditInfoDTO>?> GetCredits()
        {
            // Unlike GetOrders and GetVouchers, takes no index and returns a plain List rather
            // than a ListDTO.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.GetAsync("/api/Account/Credits");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<List<CreditInfoDTO>>();
            }

            return null;
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<bool> SaveContactPreferences(ContactPreferencesDTO contactPreferences)
        {
            // Returns true only for a success status; the reply body is not read.
            if (_clientHttpService is null)
            {
                _clientHttpService = _serviceProvider.GetRequiredService<ClientHttpService>();
            }

            var response = await _clientHttpService.PostAsync("/api/Account/ContactPreferences", JsonContent.Create(contactPreferences));
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        #endregion

    }
}
