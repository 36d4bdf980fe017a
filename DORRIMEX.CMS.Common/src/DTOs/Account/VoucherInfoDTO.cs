/*
 * Describes one voucher: its number, name, face value and remaining balance, gift and recipient
 * details, product ids and image. Redeemed and ExpiryDate are nullable dates, so either can be
 * absent.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class VoucherInfoDTO
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public decimal Value { get; set; }
        public decimal Balance { get; set; }
        public bool IsGift { get; set; }
        public DateTime SaleDate { get; set; }
        public bool ShowPrices { get; set; }

        public int BaseProductID { get; set; }

        public int ProductID { get; set; }
        public string ReceipientFirstName { get; set; }
        public string ReceipientSurname { get; set; }

        public DateTime? Redeemed { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public String ImageUrl { get; set; }
    }
}
