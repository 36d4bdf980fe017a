/*
 * Implements IDisplayCarService on the client by turning each show-car, club and vehicle operation
 * into one request to an /api/DisplayCar route on the shared ClientHttpService. Reads GET a route
 * and return null on any non-success status, or else deserialize the JSON body into the DTO. Most
 * writes POST or PUT a JSON body and report the outcome as a bool, the server's returned DTO, or
 * response text, depending on the method. The customerId and ownerId parameters are not put in
 * requests, except in WithdrawApplication, which sends customerId as its JSON body. Beyond the
 * injected HTTP service, the only state is the OnRefreshVehicles event, which
 * NotifyRefreshVehicles raises.
 */
using DORRIMEX.CMS.Client.Services;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.Blazor.Shared.UI.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;

namespace CMS.Client.Services
{
    /// <summary>
    /// Show-car, club and vehicle calls through ClientHttpService; most return null or false on a
    /// non-success status rather than throwing.
    /// </summary>
    public class ClientDisplayCarService : IDisplayCarService
    {
        /// <summary>
        /// Every method sends its request through this one instance, and the class keeps no
        /// per-request state of its own.
        /// </summary>
        private readonly ClientHttpService _httpClient;

        /// <summary>
        /// Raised by NotifyRefreshVehicles so open views can reload their vehicle lists.
        /// </summary>
        public event AsyncEventHandler<string> OnRefreshVehicles;

        public ClientDisplayCarService(ClientHttpService httpClient)
        {
            _httpClient = httpClient;    
        }

        public async Task<GroupDTO> GetGroup(Guid eventId, Guid groupId)
        {
            // The Guid is written in its default hyphenated form, giving for example
            // .../GetGroup?Id=3f2504e0-4f89-11d3-9a0c-0305e82c3301.
            var response = await _httpClient.GetAsync($"/api/DisplayCar/{eventId}/GetGroup?Id={groupId}");
            if (!response.IsSuccessStatusCode)
            {
                // Any non-success status, not-found included, gives null, so callers cannot tell a
                // missing group from a server failure.
                return null;
            }
            var group = await response.Content.ReadFromJsonAsync<GroupDTO>();
            return group;
        }

        public async Task<List<GroupDTO>> GetGroups(Guid eventId)
        {
            var response = await _httpClient.GetAsync($"/api/DisplayCar/{eventId}/Groups");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var groups = await response.Content.ReadFromJsonAsync<List<GroupDTO>>();
            return groups;
        }

        public async Task<GroupDTO> GetGroupFromCode(Guid eventId, uint clubCode)
        {
            // A uint prints as plain decimal digits, so clubCode 42 sends Code=42, and no minus
            // sign can appear.
            var response = await _httpClient.GetAsync($"/api/DisplayCar/{eventId}/GetGroupFromCode?Code={clubCode}");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var group = await response.Content.ReadFromJsonAsync<GroupDTO>();
            return group;
        }

        /// <summary>
        /// Streams the file in 40096-byte chunks, reporting progress through OnProgress; returns
        /// the response text on success, else null.
        /// </summary>
        public async Task<string> UploadImage(Stream stream, string fileName, string contentType, Action<long, double> OnProgress)
        {
            // Disposing the multipart content when the method returns also disposes the packet
            // added to it.
            using var content = new MultipartFormDataContent();
            // The caller's stream is read while the request is sent, so it must stay open until
            // PostAsync completes.
            var packet = new ProgressiveStreamContent(stream, 40096, OnProgress);
            // If contentType is null, empty or whitespace, no Content-Type is set on the part
            // here.
            if (!string.IsNullOrWhiteSpace(contentType))
            {
                packet.Headers.ContentType = new MediaTypeHeaderValue(contentType);   //This is the file type that actually comes across
            }
            // The field name is quoted explicitly as part of the multipart header value.
            content.Add(packet, "\"image\"", fileName);
            HttpResponseMessage response = await _httpClient.PostAsync("/api/DisplayCar/UploadImage", content);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return null;
        }

        /// <summary>
        /// customerId is not sent; the server decides the customer.
        /// </summary>
        public async Task<DisplayVehicleDTO> UpdateVehicle(DisplayVehicleDTO vehicle, int customerId = 0)
        {
            HttpResponseMessage response = await _httpClient.PostAsync("/api/DisplayCar/UpdateVehicle", JsonContent.Create(vehicle));
            if (response.IsSuccessStatusCode)
            {
                // The returned object is a new one built from the reply, not the one sent, so any
                // values the server changed appear only in the return.
                var returnVehicle = await response.Content.ReadFromJsonAsync<DisplayVehicleDTO>();
                return returnVehicle;
            }
            return null;
        }

        public async Task<bool> DeleteVehicle(DisplayVehicleDTO vehicle, int customerId = 0)
        {
            HttpResponseMessage response = await _httpClient.PostAsync("/api/DisplayCar/DeleteVehicle", JsonContent.Create(vehicle));
            // Only the status counts, and any response body is ignored.
            return response.IsSuccessStatusCode;
        }

        public async Task<ApplicationDTO> Apply(ApplicationDTO application, int customerId = 0)
        {
            // On failure the caller's object is returned with Error set, so callers check Error
            // rather than null.
            var response = await _httpClient.PostAsync("/api/DisplayCar/Apply", JsonContent.Create(application));
            if (!response.IsSuccessStatusCode)
            {
                // This fixed text replaces any earlier Error value and does not carry the actual
                // status code.
                application.Error = "Network error";
                return application;
            }
            // On success the caller's argument is left untouched, and a separate object
            // deserialized from the reply is returned.
            var returnApplication = await response.Content.ReadFromJsonAsync<ApplicationDTO>();
            return returnApplication;
        }

        public async Task<bool> WithdrawApplication(Guid eventId, int customerId = 0)
        {
            // The whole JSON body is customerId as a bare number, so the default sends just 0.
            var response = await _httpClient.PostAsync($"/api/DisplayCar/{eventId}/WithdrawApplication", JsonContent.Create(customerId));
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The registration goes into the path unencoded, so spaces or slashes change the route.
        /// </summary>
        public async Task<DVLALookupDTO> DVLASearch(string registrationNo)
        {
            // A null registrationNo concatenates as an empty string, so the request goes to
            // /api/DisplayCar/DVLASearch/ with no final segment.
            HttpResponseMessage response = await _httpClient.GetAsync("/api/DisplayCar/DVLASearch/" + registrationNo);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var DVLAInfo = await response.Content.ReadFromJsonAsync<DVLALookupDTO>();
            return DVLAInfo;
        }

        /// <summary>
        /// Does nothing if no handler has subscribed.
        /// </summary>
        public async Task NotifyRefreshVehicles()
        {
            // Copying the event into a local first means a handler removed between the check and
            // the call cannot lead to invoking null.
            var handler = OnRefreshVehicles;
            if (handler != null)
            {
                // Sender and argument are both null, so handlers learn only that a refresh was
                // asked for. If several handlers are subscribed, all run in order, and the awaited
                // task is the one the last handler returned.
                await handler(null, null);
            }
        }

        public async Task UpdateApplication(ApplicationDTO application)
        {
            // The response is not examined, so the method completes the same way whatever status
            // comes back.
            var response = await _httpClient.PostAsync("/api/DisplayCar/UpdateApplication", JsonContent.Create(application));
        }

        /// <summary>
        /// Inverted result: null means success, otherwise the server's error text.
        /// </summary>
        public async Task<string> ClubRegister(ClubDTO club, int ownerId = 0)
        {
            HttpResponseMessage response = await _httpClient.PostAsync("/api/DisplayCar/Club", JsonContent.Create(club));
            if (response.IsSuccessStatusCode)
            {
                return null;
            }
            // The body is returned as it is. Even an empty body yields an empty string rather than
            // null, so callers still treat it as failure.
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<EventApplyInfoDTO> GetEventApplyInfo(Guid eventId, int customerId = 0)
        {
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/DisplayCar/GetEventApplyInfo/{eventId}");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var eventInfo = await response.Content.ReadFromJsonAsync<EventApplyInfoDTO>();
            return eventInfo;
        }

        public async Task<List<DisplayVehicleDTO>> GetVehicles(Guid? eventId, int customerId = 0)
        {
            // With no event the literal segment "null" is sent, and the server handles it as "all
            // events".
            string id = "null";
            if (eventId != null)
            {
                // A non-null Guid? formats as the Guid itself, so the route becomes GetVehicles/
                // followed by the hyphenated id.
                id = eventId.ToString();
            }
            HttpResponseMessage response = await _httpClient.GetAsync("/api/DisplayCar/GetVehicles/" + id);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var vehicles = await response.Content.ReadFromJsonAsync<List<DisplayVehicleDTO>>();
            return vehicles;
        }

        public async Task<List<ClubDTO>> GetAdministeredClubs(Guid eventId, int customerId = 0)
        {
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/DisplayCar/AdministeredClubs/{eventId}");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var clubs = await response.Content.ReadFromJsonAsync<List<ClubDTO>>();
            return clubs;
        }

        public async Task<bool> ClubApply(Guid eventId, ClubDTO club, int customerId = 0)
        {
            // The event id goes in the path and the club in the JSON body. The body of a failed
            // reply is discarded, leaving only false.
            HttpResponseMessage response = await _httpClient.PutAsync($"/api/DisplayCar/{eventId}/ClubApply", JsonContent.Create(club));
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            return true;
        }

        public async Task<List<ClubMemberApplicationDTO>> GetClubMemberApplications(Guid eventId, Guid clubId, int customerId = 0)
        {
            // The event and club ids fill consecutive path segments, in that order.
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/DisplayCar/{eventId}/{clubId}/Members");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var members = await response.Content.ReadFromJsonAsync<List<ClubMemberApplicationDTO>>();
            return members;
        }

        public async Task<List<EventInfoDTO>> GetEvents()
        {
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/DisplayCar/Events");
            if (!response.IsSuccessStatusCode)
            {
                // Null means the call failed, while an empty list means the server returned no
                // events.
                return null;
            }
            var eventInfo = await response.Content.ReadFromJsonAsync<List<EventInfoDTO>>();
            return eventInfo;
        }

        /// <summary>
        /// Returns null on a non-success status.
        /// </summary>
        public async Task<ClubDTO> UpdateClub(ClubDTO clubDTO)
        {
            HttpResponseMessage response = await _httpClient.PostAsync($"/api/DisplayCar/UpdateClub", JsonContent.Create(clubDTO));
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var club = await response.Content.ReadFromJsonAsync<ClubDTO>();
            return club;
        }

        public async Task<SpecialOfferDTO> CheckForSpecialOffers(Guid eventId, Guid eventProductId, Guid vehicleId)
        {
            // The three ids go in path order: event, event product, then vehicle. A non-success
            // status, whatever its cause, gives null.
            var response = await _httpClient.GetAsync($"/api/DisplayCar/SpecialOffer/{eventId}/{eventProductId}/{vehicleId}");
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            var specialOffer = await response.Content.ReadFromJsonAsync<SpecialOfferDTO>();
            return specialOffer;
        }

        /// <summary>
        /// sessionId is not sent; the request has no body.
        /// </summary>
        public async Task<string> CreateCheckout(Guid sessionId = default)
        {
            var response = await _httpClient.PostAsync($"/api/DisplayCar/CreateCheckout",null);

            if (response.IsSuccessStatusCode)
            {
                // On success the raw reply text is returned without JSON parsing.
                return await response.Content.ReadAsStringAsync();
            }
            return null;
        }
    }
    
}
