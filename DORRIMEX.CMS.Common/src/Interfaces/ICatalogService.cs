/*
 * Declares catalog loading by URL; GetPage and Get404Page both return a PageLoadDTO for a given
 * domain.
 */
using DORRIMEX.CMS.Common.DTOs.Catalog;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface ICatalogService
    {
        Task<Catalog> GetCatalog(string url);
        Task<PageLoadDTO> GetPage(string domain, string url);
        Task<PageLoadDTO> Get404Page(string domain);
    }
}
