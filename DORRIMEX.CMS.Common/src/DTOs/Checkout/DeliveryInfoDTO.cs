/*
 * Pairs a name with an AddressDTO.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class DeliveryInfoDTO
    {
        public string Name { get; set; }

        public AddressDTO Address { get; set; }
    }
}
