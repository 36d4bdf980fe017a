/*
 * Describes one data protection option by Id, with whether it is allowed and when that last
 * changed.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class DataProtectionOptionDTO
    {
        public int Id { get; set; }
        public bool Allow { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public DateTime LastChanged { get; set; }
    }
}
