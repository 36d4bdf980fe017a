/*
 * Declares spot picking for basket items: load the picker, select or unselect one spot for a
 * basket item, or submit several spots at once.
 */
using DORRIMEX.CMS.Common.DTOs.Shop;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IAllocatedAreaService
    {
        Task<PickYourSpotDTO> LoadPickYourSpot();
        Task<int> SelectSpot(Guid basketItemId, Guid spotId);
        Task<bool> UnselectSpot(Guid basketItemId, Guid spotId);
        Task<List<SpotToPickDTO>> SelectSpots(List<SpotToPickDTO> spots);
    }
}
