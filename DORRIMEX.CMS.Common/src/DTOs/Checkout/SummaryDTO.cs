/*
 * Bundles recommended product collections, data-protection options and prerequisite items for one
 * summary.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Catalog;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class SummaryDTO
    {
        public List<CollectionDTO> RecommendProducts { get; set; }
        public List<DataProtectionOptionDTO> DataProtectionOptions { get; set; }
        public List<PrerequisiteDTO> Prerequisites { get; set; }

        public class PrerequisiteDTO
        {
            public string Text { get; set; }
            public bool Accepted { get; set; }
            /// <summary>
            /// Plain int with no sorting here, so consumers must order prerequisites by it
            /// themselves.
            /// </summary>
            public int Order { get; set; }
        }
    }
}
