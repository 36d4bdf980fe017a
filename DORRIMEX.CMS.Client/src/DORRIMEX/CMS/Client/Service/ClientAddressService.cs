/*
 * Client-side address operations that call the server's /api/Address endpoints through the
 * injected HttpClient. Countries and address books are read as JSON lists. Saving posts an address
 * book and reports success as a bool, while setting the default and deleting return nothing.
 * GetCountries, SaveAddressBook, DefaultAddressBook and DeleteAddressBook catch and log
 * exceptions; GetAddressBooks lets them reach the caller.
 */
using DORRIMEX.CMS.Client.Services;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Service
{
    public class ClientAddressService : IAddressService
    {
        private readonly ILogger<ClientAddressService> _logger;
        private readonly HttpClient _httpClient;

        public ClientAddressService(HttpClient httpClient, ILogger<ClientAddressService> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        #region v4.10 methods

        /// <summary>
        /// Converted to http
        /// </summary>
        public async Task<List<CountryDTO>?> GetCountries()
        {
            // GetFromJsonAsync throws on a failure status, so an HTTP error, a network error and a
            // parsing error all end in the catch and give null.
            try
            {
                return await _httpClient.GetFromJsonAsync<List<CountryDTO>>("/api/Address/Countries");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetCountries has failed");
                return null;
            }
        }

        #endregion

        #region v3.0 methods

        /// <summary>
        /// Converted to http
        /// </summary>
        public async Task<List<AddressBookDTO>?> GetAddressBooks()
        {
            // A failure status gives null, but exceptions are not caught here.
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/Address/Books");
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<List<AddressBookDTO>>();
            }

            return null;
        }

        /// <summary>
        /// Converted to http
        /// </summary>
        public async Task<bool> SaveAddressBook(AddressBookDTO addressBook)
        {
            // On a failure status the reply body is logged as the error message before returning
            // false. An exception is logged and also gives false.
            try
            {
                var response = await _httpClient.PostAsJsonAsync($"/api/Address/Book", addressBook);

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError(await response.Content.ReadAsStringAsync());
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Update address book failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converted to http
        /// </summary>
        public async Task DefaultAddressBook(Guid publicId)
        {
            // publicId is posted as a bare JSON value. The reply's status is not read; only
            // exceptions are logged, and the caller gets no result either way.
            try
            {
                await _httpClient.PostAsJsonAsync($"/api/Address/Book/Select", publicId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Making address book default failed");
            }
        }

        /// <summary>
        /// Converted to http
        /// </summary>
        public async Task DeleteAddressBook(Guid publicId)
        {
            try
            {
                // publicId is placed in the path. As with DefaultAddressBook, the status is not
                // read and only exceptions are logged.
                await _httpClient.DeleteAsync($"/api/Address/Book/{publicId}");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Deleting address book failed");
            }
        }

        #endregion

    }
}
