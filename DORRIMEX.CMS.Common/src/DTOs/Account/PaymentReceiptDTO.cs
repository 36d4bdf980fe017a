/*
 * Describes a payment receipt: customer and business details, line groups per collection with
 * their lines, the payments taken, and one currency code for the whole receipt. Nothing here
 * computes totals. Each line keeps its VAT rate and both unit prices, and each payment keeps its
 * VAT-inclusive amount, so any totals have to be derived by whoever reads the receipt.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class PaymentReceiptDTO
    {
        public int OrderRef { get; set; }
        public DateTime DocumentDate { get; set; }
        public String CustomerName { get; set; }
        public AddressDTO? CustomerAddress { get; set; }

        public String BusinessName { get; set; }
        public String BusinessAddress { get; set; }
        public String BusinessEmail { get; set; }
        public String BusinessPhone { get; set; }
        public String BusinessVat { get; set; }
        public String BusinessCompanyNumber { get; set; }

        public List<LineGroupDTO> LineGroups { get; set; }
        public List<PaymentInfoDTO> Payments { get; set; }
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Groups receipt lines under one collection with its name, venue and event date; EventDate
        /// is kept as text, not as a DateTime.
        /// </summary>
        public class LineGroupDTO
        {
            public Guid CollectionId { get; set; }
            public String Name { get; set; }
            public string VenueFullName { get; set; }
            public String EventDate { get; set; }
            public List<LineDTO> Lines { get; set; }
        }

        /// <summary>
        /// Every field is nullable, so a line can carry a name with no quantity or prices;
        /// VAT-exclusive and VAT-inclusive unit prices are both stored rather than derived from
        /// VatPercent.
        /// </summary>
        public class LineDTO
        {
            public string Name { get; set; }
            public int? Quantity { get; set; }
            public decimal? VatPercent { get; set; }
            public decimal? UnitPriceExcVAT { get; set; }
            public decimal? UnitPriceIncVAT { get; set; }
        }

        /// <summary>
        /// One payment against the order, identified by a long Id, with its type, extra text and
        /// VAT-inclusive amount.
        /// </summary>
        public class PaymentInfoDTO
        {
            public long Id { get; set; }
            public DateTime Date { get; set; }
            public String Type { get; set; }
            public String AdditionalInfo { get; set; }
            public decimal AmountIncVat { get; set; }
        }
    }
}
