/*
 * Pairs a CatalogPage with an HttpStatusCode so both travel in one object.
 */
using System.Net;

namespace DORRIMEX.CMS.Common.DTOs.Catalog
{
    public class PageLoadDTO
    {
        public CatalogPage Page { get; set; }
        public HttpStatusCode Response { get; set; }
    }
}
