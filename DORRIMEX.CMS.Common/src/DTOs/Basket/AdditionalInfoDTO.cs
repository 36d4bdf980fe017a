/*
 * Holds one typed name-and-value pair of extra information, with both parts stored as text.
 */
using System;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class AdditionalInfoDTO
    {
        public eAdditionalInfoType Type { get; set; }
        public String Name { get; set; }
        public String Value { get; set; }
    }
}
