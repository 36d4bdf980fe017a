/*
 * Declares country listing and address book management; address books are saved as whole DTOs but
 * made default or deleted by their public Guid.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Consumer;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IAddressService
    {
        Task<List<CountryDTO>> GetCountries();
        Task<List<AddressBookDTO>> GetAddressBooks();
        Task<bool> SaveAddressBook(AddressBookDTO addressBook);
        Task DefaultAddressBook(Guid publicId);
        Task DeleteAddressBook(Guid publicId);
    }
}
