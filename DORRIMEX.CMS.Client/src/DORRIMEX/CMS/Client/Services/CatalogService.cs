/*
 * Loads catalogs and CMS pages as JSON through the injected HttpClient. Whenever the client's base
 * address host contains "localhost", it reads fixed demo files instead. GetPage normalises the
 * path and first tries a language-specific page, using the website service's current ISO language,
 * then falls back to the page without the suffix. Get404Page fetches the domain's not-found page
 * in the same shape. Page results are wrapped in a PageLoadDTO, so callers see the HTTP status
 * even when no page body was read. Null signals an empty URL or a thrown exception.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Catalog;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services
{
    public class CatalogService : ICatalogService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<CatalogService> _logger;
        private readonly IWebsiteService _websiteService;
        public WebPage WebPage { get; set; }

        public CatalogService(HttpClient httpClient, ILogger<CatalogService> logger,
                              IWebsiteService websiteService)
        {
            _httpClient = httpClient;
            _logger = logger;
            _websiteService = websiteService;
        }

        /// <summary>
        /// Returns null on any non-success status. Network and JSON errors are not caught here and
        /// reach the caller. On localhost the url argument is ignored and the same demo catalog
        /// file is returned.
        /// </summary>
        public async Task<Catalog?> GetCatalog(string url)
        {
            HttpResponseMessage? response = null;

            if (_httpClient.BaseAddress.Host.Contains("localhost"))
            {
                response = await _httpClient.GetAsync($"demo/catalogs/catalog.json");
            }
            else
            {
                // The v query value comes from the current local time, so successive calls request
                // different URLs and a URL-keyed cache cannot answer with an earlier response. The
                // catalog name is lower-cased, so "Shoes" requests catalogs/shoes.
                response = await _httpClient.GetAsync($"catalogs/{url.ToLower()}?v={DateTime.Now.ToBinary()}");
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var data = await response.Content.ReadFromJsonAsync<Catalog>();
            return data;
        }

        public async Task<PageLoadDTO?> GetPage(string domain, string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }

                // "/" becomes "/index" and one trailing slash is dropped, so "/about/" becomes
                // "/about". Only a single slash is removed, so "/about//" becomes "/about/".
                if (url == "/")
                {
                    url = "/index";
                }
                else if (url.EndsWith("/"))
                {
                    url = url.Substring(0, url.Length - 1);
                }

                HttpResponseMessage? response = null;

                if (_httpClient.BaseAddress.Host.Contains("localhost"))
                {
                    response = await _httpClient.GetAsync($"demo/pages{url.ToLower()}.json");
                }
                else
                {
                    // For example, domain "site", url "/About" and language "en" request
                    // pages/site/about.en plus the time-based v value. The domain itself is not
                    // lower-cased.
                    response = await _httpClient.GetAsync($"pages/{domain}{url.ToLower()}.{_websiteService.CurrentIsoLanguage}?v={DateTime.Now.ToBinary()}");
                }

                // The unsuffixed retry runs after either branch, so on localhost a missing demo
                // file is followed by a request to the pages/ route, not another demo path.
                if (!response.IsSuccessStatusCode)
                {
                    response = await _httpClient.GetAsync($"pages/{domain}{url.ToLower()}?v={DateTime.Now.ToBinary()}");
                }

                // The status is recorded before the success check, so callers can tell a 404 from
                // other failures even though Page stays unset.
                var model = new PageLoadDTO()
                {
                    Response = response.StatusCode
                };
                if (!response.IsSuccessStatusCode)
                {
                    return model;
                }

                model.Page = await response.Content.ReadFromJsonAsync<CatalogPage>();

                return model;
            }
            catch (Exception ex)
            {
                // Any exception, including a body that fails to deserialise, is logged with the
                // normalised url and turned into null rather than a model carrying a status.
                _logger.LogError(ex, $"Failed to load page: {url}");
                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as GetPage but without normalisation, language suffix or demo
        /// branch: it requests pages/{domain}/404 with the time-based v value.
        /// </summary>
        public async Task<PageLoadDTO?> Get404Page(string domain)
        {
            try
            {
                var response = await _httpClient.GetAsync($"pages/{domain}/404?v={DateTime.Now.ToBinary()}");

                var model = new PageLoadDTO()
                {
                    Response = response.StatusCode
                };
                if (!response.IsSuccessStatusCode)
                {
                    return model;
                }

                model.Page = await response.Content.ReadFromJsonAsync<CatalogPage>();

                return model;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to load 404 page: {domain}");
                return null;
            }
        }
    }
}
