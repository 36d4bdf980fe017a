/*
 * Describes one pot of account credit with its remaining amount and currency; ExpiryDate may be
 * null, while DateAdded always holds a value.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class CreditInfoDTO
    {
        public DateTime DateAdded { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string PotName { get; set; }
        public decimal AmountRemaining { get; set; }
        public string CurrencyCode { get; set; }
    }
}
