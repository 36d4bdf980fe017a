/*
 * Looks up addresses through a remote capture API in two steps. Find returns matching candidates
 * for free text, and Retrieve turns one candidate's id into a full address. Both append a query
 * string to the configured base URL, URL-encode every value, and deserialise the JSON reply into
 * the nested response classes below.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Configuration;
using System.Globalization;
using System.Net.Http.Json;
using System.Web;

namespace DORRIMEX.CMS.Client.Services
{
    public class LoqateAddressLookupService : IAddressLookupService
    {
        private readonly HttpClient? _httpClient;
        // The service's origin, the "AddressLookupUrl" setting.
        private readonly string _baseUrl;

        private const string API_KEY = "YOUR_LOQATE_API_KEY"; //Loqate key

        public LoqateAddressLookupService(HttpClient? httpClient, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _baseUrl = configuration["AddressLookupUrl"];
        }

        public async Task<List<AddressFoundDTO>?> Find(string text, string origin = "GBR", int limit = 10, string language = "en", string? container = null)
        {
            // The path ends with "?" and every parameter is appended with a leading "&", so the
            // query starts "?&Key=...". A null container encodes to null and is written as an
            // empty Container value.
            var url = _baseUrl + "/Capture/Interactive/Find/v1.10/json3.ws?";

            url += $"&Key={HttpUtility.UrlEncode(API_KEY)}";
            url += $"&Text={HttpUtility.UrlEncode(text)}";
            url += $"&IsMiddleware=true";
            url += $"&Container={HttpUtility.UrlEncode(container)}";
            url += $"&Origin={HttpUtility.UrlEncode(origin)}";
            // Invariant culture keeps the number in plain digits whatever the current culture, so
            // 10 becomes "10".
            url += $"&Limit={HttpUtility.UrlEncode(limit.ToString(CultureInfo.InvariantCulture))}";
            url += $"&Language={HttpUtility.UrlEncode(language)}";

            // GetFromJsonAsync throws on a non-success status, so both Find and Retrieve pass HTTP
            // errors to the caller as exceptions.
            var result = await _httpClient.GetFromJsonAsync<VMFindResponse>(url);

            return result.Items;
        }

        /// <summary>
        /// Returns null when the body deserialises to null or holds no Items.
        /// </summary>
        public async Task<AddressDTO?> Retrieve(string id)
        {
            var url = _baseUrl + "/Capture/Interactive/Retrieve/v1.00/json3.ws?";

            url += $"&Key={HttpUtility.UrlEncode(API_KEY)}";
            url += $"&Id={HttpUtility.UrlEncode(id)}";

            var response = await _httpClient.GetFromJsonAsync<VMRetrieveResponse>(url);
            if(response?.Items?.Count > 0)
            {
                // Only the first item is used. City maps to Town, Province to County, and the two-
                // and three-letter country codes to ISO and ISO3.
                var item = response.Items.First();
                return new AddressDTO()
                {
                    CompanyName = item.Company,
                    Country = new CountryDTO()
                    {
                        Name = item.CountryName,
                        ISO = item.CountryIso2,
                        ISO3 = item.CountryIso3
                    },
                    County = item.Province,
                    Line1 = item.Line1,
                    Line2 = item.Line2,
                    Town = item.City,
                    Postcode = item.PostalCode
                };
            }
            return null;
        }

        /// <summary>
        /// Shape of the Find reply, whose property names are matched case-insensitively by the web
        /// defaults that GetFromJsonAsync uses.
        /// </summary>
        public class VMFindResponse
        {
            public List<AddressFoundDTO> Items { get; set; }
        }

        public class VMRetrieveResponse
        {
            public List<VMRetrieveResponseObject> Items { get; set; }
        }

        /// <summary>
        /// One address item of the Retrieve reply.
        /// </summary>
        public class VMRetrieveResponseObject
        {
            public string? Company { get; set; }
            public string? Line1 { get; set; }
            public string? Line2 { get; set; }
            public string? Line3 { get; set; }
            public string? Line4 { get; set; }
            public string? Line5 { get; set; }
            public string? PostalCode { get; set; }
            public string? CountryName { get; set; }
            public string? CountryIso2 { get; set; }
            public string? CountryIso3 { get; set; }
            public string? City { get; set; }
            public string? Province { get; set; }
        }

    }

}
