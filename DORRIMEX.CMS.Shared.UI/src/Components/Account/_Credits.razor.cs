/*
 * Fetches credit entries from the account service once, during initialization, then clears a
 * loading flag so rendering can switch from waiting to results.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.Helpers;

namespace DORRIMEX.CMS.Shared.UI.Components.Account
{
    public partial class _Credits
    {
        /// <summary>
        /// Starts true so any render before the fetch completes shows the loading state.
        /// </summary>
        private bool _loading = true;
        private List<CreditInfoDTO>? _credits;

        [Inject]
        private IAccountService AccountService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            _credits = await AccountService.GetCredits();
            // Runs only after the await returns; if GetCredits throws, _loading stays true.
            _loading = false;
        }
    }

}
