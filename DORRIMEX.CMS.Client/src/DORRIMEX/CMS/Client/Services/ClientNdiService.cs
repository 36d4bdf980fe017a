/*
 * Satisfies the interface with no-ops: CheckIfRunning always reports true, and SetStreamUrl
 * ignores its arguments and completes at once.
 */
using DORRIMEX.CMS.Common.Interfaces;

namespace DORRIMEX.CMS.Client.Services
{
    public class ClientNdiService : INdiService
    {
        public Task<bool> CheckIfRunning()
        {
            return Task.FromResult(true);
        }

        public Task SetStreamUrl(string url, bool showWindow)
        {
            return Task.FromResult(true);
        }
    }
}
