/*
 * Declares the TrackEntry-level SlotDTO, which carries no data; slot data lives in
 * EventManageDTO.SlotDTO.
 */
namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

public class SlotDTO
{
    public SlotDTO()
    {

    }
}
