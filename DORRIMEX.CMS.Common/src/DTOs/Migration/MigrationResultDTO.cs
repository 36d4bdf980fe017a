using System.Net.Http.Json;

namespace DORRIMEX.CMS.Common.DTOs.Migration
{
    /// <summary>
    /// DTO to inform administrator on any migration actions taken on the
    /// <see cref="DORRIMEX.CMS.Common.Interfaces.IWidget"/> implementation.
    /// </summary>
    public class MigrationResultDTO
    {
        /// <summary>
        /// The current template name
        /// </summary>
        public string? Template { get; set; }

        /// <summary>
        /// The new descriminator type
        /// </summary>
        public string? TypeDescriminator { get; set; }

        /// <summary>
        /// Informs if the new view exists
        /// </summary>
        public bool V4ViewExists { get; set; }

        /// <summary>
        /// Informs if the new model exists
        /// </summary>
        public bool V4ModelExists { get; set; }
        /// <summary>
        /// The full widget payload as an HTTP JSON content object. It has no initializer, so it
        /// stays null until the migration code assigns it.
        /// </summary>
        public JsonContent FullWidget { get; set; }
    }
}
