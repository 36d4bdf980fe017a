/*
 * Feeds Blazor's authentication state from the account service's session. A completed login yields
 * a principal with one claim, and anything else yields an empty anonymous principal.
 * NotifyAuthenticationChange pushes a given state to subscribed components.
 */
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;

namespace DORRIMEX.CMS.Client
{
    /// <summary>
    /// Used to expose login state to UI components 
    /// </summary>
    public class ClientAuthenticationStateProvider : AuthenticationStateProvider
    {
        private readonly IServiceProvider _serviceProvider;
        private IAccountService _accountService;

        private ClaimsPrincipal anonymousState = new();

        public ClientAuthenticationStateProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            // The account service is resolved on first use instead of in the constructor, then
            // kept in the field for later calls.
            _accountService ??= _serviceProvider.GetRequiredService<IAccountService>();

            var session = await _accountService.GetSession();
            // A null session, or any login status other than Complete, counts as signed out.
            if ((session == null) || (session.LoginStatus != eLoginStatus.Complete))
            {
                return new AuthenticationState(anonymousState);
            }

            //Create Principal here with the subject claim
            var principal = new ClaimsPrincipal(new ClaimsIdentity(
            [
                new Claim(session.ClaimId, session.SessionId.ToString())
            ], "CALRENO Authentication Type"));


            // The principal carries one claim, whose type is the session's ClaimId and whose value
            // is the session ID. Because an authentication type is given, its identity reports
            // IsAuthenticated as true.
            return new AuthenticationState(principal);
        }

        public void NotifyAuthenticationChange(AuthenticationState authState)
        {
            NotifyAuthenticationStateChanged(Task.FromResult(authState));
        }
    }
}
