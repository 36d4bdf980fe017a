/*
 * Pairs a list of vehicle makes with product data for each group. Both lists are non-nullable but
 * have no initializer, so they are null until assigned.
 */
using DORRIMEX.CMS.Common.DTOs.Common;
using DORRIMEX.CMS.Common.DTOs.Product;

namespace DORRIMEX.CMS.Common.DTOs.TrackEntry;

public class TrackEntryEventDataDTO
{
    public List<VehicleMakeDTO> VehicleMakes { get; set; }
    public List<TrackEntryGroupDataDTO> Groups { get; set; }
}

public class TrackEntryGroupDataDTO
{
    public Guid GroupId { get; set; }
    public List<ProductDataRequestDTO> ProductData { get; set; }

}
