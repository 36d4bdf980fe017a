/*
 * Groups a customer's contact choices: data protection options with consent flags, plus marketing
 * flags and newsletters as widget items.
 */
using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class ContactPreferencesDTO
    {
        public List<DataProtectionOptionDTO> ProtectionOptions { get; set; }

        public List<WidgetItem> MarketingFlags { get; set; }

        public List<WidgetItem> Newsletters { get; set; }

    }
}
