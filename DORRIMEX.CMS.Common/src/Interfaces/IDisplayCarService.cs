/*
 * Declares display vehicle operations for events: applications, vehicles, clubs and their member
 * applications, groups, special offers, image upload, a DVLA registration lookup and checkout
 * creation. Many methods take an optional customerId or ownerId that defaults to 0. An async
 * OnRefreshVehicles event is declared next to a NotifyRefreshVehicles call.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IDisplayCarService
    {
        event AsyncEventHandler<string> OnRefreshVehicles;
        Task<ApplicationDTO> Apply(ApplicationDTO application, int customerId = 0);
        Task<bool> DeleteVehicle(DisplayVehicleDTO vehicleDTO, int customerId = 0);
        /// <summary>
        /// Returns a nullable DVLALookupDTO, so callers must handle a null result.
        /// </summary>
        Task<DVLALookupDTO?> DVLASearch(string registrationNo);

        Task<GroupDTO> GetGroup(Guid eventID, Guid groupId);

        Task<List<GroupDTO>> GetGroups(Guid eventId);

        Task<
            GroupDTO> GetGroupFromCode(Guid eventId, uint code);

        Task NotifyRefreshVehicles();

        Task UpdateApplication(ApplicationDTO application);

        Task<DisplayVehicleDTO> UpdateVehicle(DisplayVehicleDTO vehicleDTO, int customerId = 0);

        /// <summary>
        /// OnProgress is a callback that takes a long and a double; the method returns a string.
        /// </summary>
        Task<string> UploadImage(Stream stream, string fileName, string contentType, Action<long, double> OnProgress);

        Task<bool> WithdrawApplication(Guid eventId, int customerId = 0);

        Task<string> ClubRegister(ClubDTO club, int ownerId = 0);

        Task<EventApplyInfoDTO> GetEventApplyInfo(Guid eventId, int customerId = 0);

        Task<List<DisplayVehicleDTO>> GetVehicles(Guid? eventId = null, int customerId = 0);

        Task<List<ClubDTO>> GetAdministeredClubs(Guid eventId, int customerId = 0);

        Task<bool> ClubApply(Guid eventId, ClubDTO club, int customerId = 0);
        Task<List<
            ClubMemberApplicationDTO>> GetClubMemberApplications(Guid eventId, Guid clubId, int customerId = 0);

        Task<List<EventInfoDTO>> GetEvents();

        Task<SpecialOfferDTO> CheckForSpecialOffers(Guid eventId, Guid eventProductId, Guid vehicleId);

        Task<ClubDTO> UpdateClub(ClubDTO clubDTO);

        /// <summary>
        /// sessionId defaults to Guid.Empty through default.
        /// </summary>
        Task<string> CreateCheckout(Guid sessionId = default);
    }
}
