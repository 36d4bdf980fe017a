/*
 * Sets one query parameter on a URL string and returns the rebuilt URL.
 */
using System.Web;

namespace DORRIMEX.CMS.Shared.UI.Services;


public static class UriExtensions
{
    public static string AddParameter(this string url, string paramName, string paramValue)
    {
        var uriBuilder = new UriBuilder(url);
        var paramsCol = HttpUtility.ParseQueryString(uriBuilder.Query);
        // Assigning through the indexer replaces an existing value of that name instead of adding
        // a duplicate.
        paramsCol[paramName] = paramValue;
        uriBuilder.Query = paramsCol.ToString();
        return uriBuilder.Uri.ToString();
    }
}
