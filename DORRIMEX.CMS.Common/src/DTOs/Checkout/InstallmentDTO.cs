/*
 * Holds one installment amount against an integer order ID; the nullable dates and PaymentID stay
 * null until set.
 */
using System;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class InstallmentDTO
    {
        public int Id { get; set; }

        public int OrderID { get; set; }

        public DateTime? DateToTake { get; set; }

        public DateTime? Requested { get; set; }

        public decimal Amount { get; set; }

        public long? PaymentID { get; set; }

        public DateTime? PayDate { get; set; }
    }
}
