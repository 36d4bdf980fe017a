/*
 * Wraps the allocated-area API: it loads the spot-picking data, assigns spots to basket items
 * singly or in bulk, and releases a spot. Each call maps an unsuccessful response to a sentinel
 * value (null, -1 or false) instead of throwing. Only LoadPickYourSpot also catches exceptions.
 */
using DORRIMEX.CMS.Common.DTOs.Shop;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services
{
    public class ClientAllocatedAreaService : IAllocatedAreaService
    {
        private readonly HttpClient                               _httpClient;
        private readonly ILogger<ClientAllocatedAreaService>      _logger;

        public ClientAllocatedAreaService(HttpClient httpClient,
                                          ILogger<ClientAllocatedAreaService> logger)
        {
            _httpClient       = httpClient;
            _logger     = logger;
        }

        public async Task<PickYourSpotDTO> LoadPickYourSpot()
        {
            try
            {
                // Only an exact 200 OK is deserialised. Any other status, including other 2xx
                // codes, falls through to null, as does an exception once it is logged.
                var response = await _httpClient.GetAsync("/api/AllocatedAreas/Load");
                if(response.StatusCode == HttpStatusCode.OK)
                {
                 return await response.Content.ReadFromJsonAsync<PickYourSpotDTO>();
                }
            } catch(Exception ex)
            {
               _logger.LogError(ex, nameof(LoadPickYourSpot));
            }
            return null;
        }

        public async Task<int> SelectSpot(Guid basketItemId,Guid spotId)
        {
            // The route puts spotId before basketItemId, the reverse of the parameter order, and
            // UnselectSpot uses the same route with DELETE. No request body is sent.
            var response = await _httpClient.PutAsync($"/api/AllocatedAreas/Spot/{spotId}/{basketItemId}",null);
            if (response.IsSuccessStatusCode)
                {
                // The int read from the body is returned as is, while -1 marks a non-success
                // status.
                return await response.Content.ReadFromJsonAsync<int>();
            }
            return -1;
        }

        public async Task<List<SpotToPickDTO>?> SelectSpots(List<SpotToPickDTO> spots)
        {
            // Sends the whole list as JSON and returns the list the server answers with, or null
            // on a non-success status.
            var response = await _httpClient.PutAsync("/api/AllocatedAreas/Spots", JsonContent.Create(spots));
            if(response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<List<SpotToPickDTO>>();
            }
            return null;
        }


        public async Task<bool> UnselectSpot(Guid basketItemId, Guid spotId)
        {
            var response = await _httpClient.DeleteAsync($"/api/AllocatedAreas/Spot/{spotId}/{basketItemId}");
            return response.IsSuccessStatusCode;
        }
    }
}
