/*
 * Find returns candidate AddressFoundDTO matches for some text, defaulting to origin GBR, 10
 * results and "en"; Retrieve returns one full AddressDTO by id.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IAddressLookupService
    {
        Task<List<AddressFoundDTO>> Find(string text, string origin = "GBR", int limit = 10, string language = "en", string container = null);
        Task<AddressDTO> Retrieve(string id);
    }
}
