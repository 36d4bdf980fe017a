/*
 * Declares a running check and a call that sets a stream URL and whether to show a window.
 */
namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface INdiService
    {
        Task<bool> CheckIfRunning();
        Task SetStreamUrl(string url, bool showWindow);
    }
}
