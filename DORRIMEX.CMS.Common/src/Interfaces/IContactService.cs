/*
 * Declares subscribe and contact submissions, each taking its DTO and returning a bool.
 */
namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IContactService
    {
        Task<bool> Subscribe(SubscribeDTO subscribe);
        Task<bool> Contact(ContactDTO contact);
    }
}
