/*
 * Declares fetching a SAF by public id and saving a base64 signature for that id, with an optional
 * IP and user agent.
 */
using DORRIMEX.CMS.Common.DTOs.SAF;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface ISafService
    {
        Task<SafDTO> GetSaf(Guid publicId);

        Task<string> SaveSignature(string base64, Guid publicId, string ip = "", string userAgent = "");
    }
}
