/*
 * Client-side proxy for the routes under /api/TrackEntry that read and update check-in
 * participants, order details, events and slot assignments. Each method sends one GET, POST or PUT
 * keyed by a Guid and deserializes the JSON reply. The Participant/{orderItemId} route is reached
 * with all three verbs, and each verb is a different operation. Errors come back as return values,
 * not exceptions: null for lookups, negative codes for integer saves and false for moves, and only
 * caught exceptions are logged.
 */
using DORRIMEX.CMS.Common.DTOs.Event;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services;

public class ClientTrackEntryService(HttpClient httpClient, ILogger<ClientTrackEntryService> logger) : ITrackEntryService
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly ILogger<ClientTrackEntryService> _logger = logger;

    public async Task<CheckInParticipantDTO?> GetCheckInParticipant(Guid orderItemId)
    {
        try
        {
            var response = await _httpClient.GetAsync($"/api/TrackEntry/Participant/{orderItemId}");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<CheckInParticipantDTO>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetCheckInParticipant failed");
            return null;
        }
    }

    /// <summary>
    /// Returns the integer from the reply on success, -1 when the server answers with a non-success
    /// status, and -2 when an exception is caught. This lets callers tell a rejection, such as a
    /// 400, apart from a request that never completed.
    /// </summary>
    public async Task<int> SaveCheckInParticipant(Guid orderItemId, CheckInParticipantDTO participant)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/TrackEntry/Participant/{orderItemId}", JsonContent.Create(participant));

            if (!response.IsSuccessStatusCode)
            {
                return -1;
            }

            return await response.Content.ReadFromJsonAsync<int>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SaveCheckInParticipant failed");
            return -2;
        }
    }

    /// <summary>
    /// A PUT to the same route as the POST in SaveCheckInParticipant, but carrying an
    /// EventManageDTO.ParticipantDTO instead of a CheckInParticipantDTO. It uses the same -1 and -2
    /// codes.
    /// </summary>
    public async Task<int> SetParticipant(Guid orderItemId, EventManageDTO.ParticipantDTO participant)
    {
        try
        {
            var response = await _httpClient.PutAsync($"/api/TrackEntry/Participant/{orderItemId}", JsonContent.Create(participant));

            if (!response.IsSuccessStatusCode)
            {
                return -1;
            }

            return await response.Content.ReadFromJsonAsync<int>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "SetParticipant failed");
            return -2;
        }
    }

    public async Task<OrderManageDTO?> GetOrderManage(Guid orderId)
    {
        try
        {
            var response = await _httpClient.GetAsync($"/api/TrackEntry/Order/{orderId}");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<OrderManageDTO>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Get Order Manage failed");
            return null;
        }
    }

    /// <summary>
    /// Null signals an error, while a successful reply with no events deserializes to an empty
    /// list. Check for null before checking Count.
    /// </summary>
    public async Task<List<EventInfoDTO>?> GetEvents()
    {
        try
        {
            var response = await _httpClient.GetAsync("/api/TrackEntry/Events");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<List<EventInfoDTO>>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetTrackEntry failed");
            return null;
        }
    }

    /// <summary>
    /// Keyed by order group id, and returns the same OrderManageDTO type as GetOrderManage through
    /// the separate Basic route.
    /// </summary>
    public async Task<OrderManageDTO?> GetBasicOrderInfo(Guid orderGroupId)
    {
        try
        {
            var response = await _httpClient.GetAsync($"/api/TrackEntry/Basic/Order/{orderGroupId}");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<OrderManageDTO>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Get Basic Order Info failed");
            return null;
        }
    }

    /// <summary>
    /// Looks up the same OrderManageDTO shape, starting from a single order item id.
    /// </summary>
    public async Task<OrderManageDTO?> GetBasicOrderItemInfo(Guid orderItemId)
    {
        try
        {
            var response = await _httpClient.GetAsync($"/api/TrackEntry/Basic/OrderItem/{orderItemId}");

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<OrderManageDTO>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Get Basic Order Item Info failed");
            return null;
        }
    }

    public async Task<bool> MoveBookingToSlot(Guid sourceId, Guid targetId)
    {
        try
        {
            // The source id goes in the route and the target slot id is the JSON body, serialized
            // as a quoted Guid string. False covers a failed status, a caught exception and a
            // false answer from the server alike.
            var response = await _httpClient.PutAsync($"/api/TrackEntry/Slot/{sourceId}", JsonContent.Create(targetId));

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            return await response.Content.ReadFromJsonAsync<bool>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to move booking to slot");
            return false;
        }
    }

    public async Task<bool> MoveOptionalExtraToSlot(Guid sourceId, Guid targetId)
    {
        try
        {
            // Same contract as MoveBookingToSlot, but against the OptionalExtra route.
            var response = await _httpClient.PutAsync($"/api/TrackEntry/OptionalExtra/{sourceId}", JsonContent.Create(targetId));

            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            return await response.Content.ReadFromJsonAsync<bool>();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to move optional extra to slot");
            return false;
        }
    }
}
