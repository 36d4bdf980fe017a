/*
 * Blazor component code-behind that only declares dependencies: a string localizer, website and
 * account services injected by the container, and a RegisterInfo parameter, with no logic of its
 * own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Account;

namespace DORRIMEX.CMS.Shared.UI.Components.Account
{
    public partial class _ContactPreferences
    {
        [Inject]
        private IStringLocalizer<_ContactPreferences> L { get; set; }

        [Inject]
        private IWebsiteService WebsiteService { get; set; }

        [Inject]
        private IAccountService AccountService { get; set; }

        /// <summary>
        /// Set by the parent component; this class never checks it for null.
        /// </summary>
        [Parameter]
        public RegisterInfo Widget { get; set; }
    }

    }
