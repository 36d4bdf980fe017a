/*
 * Client-side proxy for SAF records at /api/Saf/{publicId}. GetSaf reads one record as a SafDTO,
 * and SaveSignature posts a base64 signature to the same route.
 */
using DORRIMEX.CMS.Common.DTOs.SAF;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services;

public class ClientSafService(HttpClient httpClient, ILogger<ClientSafService> logger) : ISafService
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly ILogger<ClientSafService> _logger = logger;

    public async Task<SafDTO?> GetSaf(Guid publicId)
    {
        try
        {
            var response = await _httpClient.GetAsync($"/api/Saf/{publicId}");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<SafDTO>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetSAF failed");
            return null;
        }
    }

    public async Task<string?> SaveSignature(string base64, Guid publicId, string ip = "", string userAgent = "")
    {
        try
        {
            // There are three outcomes: null for a non-success status, the reply text on success,
            // and the literal "Network error" when an exception is caught. A non-null result is
            // therefore not proof of success.
            var response = await _httpClient.PostAsync($"/api/Saf/{publicId}", JsonContent.Create(base64));

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Save failed");
            return "Network error";
        }
    }
}
