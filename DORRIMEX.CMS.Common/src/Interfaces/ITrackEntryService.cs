/*
 * Declares track entry operations: reading and saving a check-in participant per order item, order
 * management for an event, event listing, basic order info by order group or order item, and
 * moving bookings or optional extras between slots.
 */
using DORRIMEX.CMS.Common.DTOs.Event;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface ITrackEntryService
    {
        Task<CheckInParticipantDTO> GetCheckInParticipant(Guid orderItemId);
        Task<int> SaveCheckInParticipant(Guid orderItemId, CheckInParticipantDTO participant);


        Task<OrderManageDTO> GetOrderManage(Guid eventId);
        Task<int> SetParticipant(Guid orderItemId, EventManageDTO.ParticipantDTO participant);
        Task<List<EventInfoDTO>> GetEvents();

        Task<OrderManageDTO> GetBasicOrderInfo(Guid orderGroupId);
        Task<OrderManageDTO> GetBasicOrderItemInfo(Guid orderItemId);
        /// <summary>
        /// Both move calls take a source id and a target id and return a bool.
        /// </summary>
        Task<bool> MoveBookingToSlot(Guid sourceId, Guid targetId);
        Task<bool> MoveOptionalExtraToSlot(Guid sourceId, Guid targetId);
    }
}
