/*
 * Pairs an integer identifier with a name for one vehicle make.
 */
namespace DORRIMEX.CMS.Common.DTOs.Common
{
    public class VehicleMakeDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
