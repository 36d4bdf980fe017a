/*
 * Looks up product data on the host's Product API, posting ID lists as JSON array bodies or
 * getting by event ID, and deserializes each JSON reply. Every implemented call catches any
 * exception, logs it under a fixed message and returns null, or false for IsEventOnSale. Callers
 * must therefore check for a missing result rather than catch an exception. GetOptionalExtras is
 * not available on this client.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using System;
using System.Collections.Generic;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using Microsoft.Extensions.Logging;

namespace CMS.Client.Services
{
    public class ClientProductService : IProductService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<ClientProductService> _logger;

        public ClientProductService(HttpClient httpClient, ILogger<ClientProductService> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task<List<ProductDataRequestDTO>> GetProductData(List<Guid> itemIds, string promoCode = "")
        {
            try
            {
                // The promo code is appended to the query string as given, so the default empty
                // string sends an empty PromoCode, while the item IDs travel as the JSON body.
                HttpResponseMessage response = await _httpClient.PostAsync("/api/Product/GetProductDataV1?PromoCode="+ promoCode, JsonContent.Create(itemIds));
                var data = await response.Content.ReadFromJsonAsync<List<ProductDataRequestDTO>>();
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetProductDataV1 failed");
                // Callers get null, not an empty list, when the request or deserialization throws.
                return null;
            }
        }

        public async Task<TrackEntryEventDataDTO> GetTrackEntryProductData(List<Guid> groupIds)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync("/api/Product/TrackEntry", JsonContent.Create(groupIds));
                var data = await response.Content.ReadFromJsonAsync<TrackEntryEventDataDTO>();
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetTrackEntryProductData failed");
                // A failed lookup gives null rather than an empty event-data object.
                return null;
            }
        }

        public async Task<List<ProductVariantDTO>> GetTrackEntryInsuranceProducts(List<Guid> eventIds)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync("/api/Product/TrackEntryInsurance", JsonContent.Create(eventIds));
                var data = await response.Content.ReadFromJsonAsync<List<ProductVariantDTO>>();
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetTrackEntryInsuranceProducts failed");
                return null;
            }
        }

        /// <summary>
        /// The event ID is sent as a route segment in the default Guid format, and the reply body
        /// must be a bare JSON boolean.
        /// </summary>
        public async Task<bool> IsEventOnSale(Guid eventId)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync($"/api/Product/IsEventOnSale/{eventId.ToString()}");
                var data = await response.Content.ReadFromJsonAsync<bool>();
                return data;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "IsEventOnSale failed");
                // A failure reads the same as a real false reply, so callers cannot tell "not on
                // sale" from "could not ask".
                return false;
            }
        }

        /// <summary>
        /// Any call throws NotSupportedException, so callers of IProductService must not reach this
        /// member through the client implementation.
        /// </summary>
        public Task<List<ProductVariantDTO>> GetOptionalExtras(List<Guid> itemIds, string isoLanguage)
        {
            throw new NotSupportedException();
        }
    }
}
