using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    ///   Represents a display car package
    /// </summary>
    public class DisplayCarPackage
    {
        /// <summary>
        ///   The rejected reason (not serializable)
        /// </summary>
        [NonSerialized]
        public string? RejectedReason;

        /// <summary>
        /// Layout specific information (not serializable)
        /// </summary>
        [NonSerialized]
        public List<QuestionAndAnswer>? QandAs;

        /// <summary>
        /// The package public identifier
        /// </summary>
        public Guid PublicId { get; set; }

        /// <summary>
        ///   The package name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        ///   The period the package ticket is valid for
        /// </summary>
        public string? ValidFor { get; set; }

        /// <summary>
        ///   The package ticket unit price
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        ///   The package ticket unit price including VAT
        /// </summary>
        public decimal UnitPriceIncVAT { get; set; }

        /// <summary>
        ///   The package ticket quantity
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        ///   The package ticket description
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        ///   The package ticket currency code
        /// </summary>
        public string? CurrencyCode { get; set; }

        /// <summary>
        /// The order identifier (chosen by the customer)
        /// </summary>
        public int? OrderId { get; set; }

        /// <summary>
        /// Informs if the discounted admission is to be included
        /// </summary>
        public bool IncludeDiscountedAdmissionTicket { get; set; }

        /// <summary>
        /// Represents the entry status
        /// </summary>
        public eEntryStatus Status { get; set; }
    }
}
