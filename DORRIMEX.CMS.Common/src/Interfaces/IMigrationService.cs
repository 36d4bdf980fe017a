/*
 * Declares a lookup that returns the migration results for one page id.
 */
using DORRIMEX.CMS.Common.DTOs.Migration;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IMigrationService
    {
        Task<List<MigrationResultDTO>> Get(int pageId);
    }
}
