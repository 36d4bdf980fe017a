using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    /// <summary>
    /// Represents a vehicle package on a display car event
    /// </summary>
    public class PackageDTO
    {
        /// <summary>
        /// The group identifier the package belongs to
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// The group name the package belongs to
        /// </summary>
        public string? GroupName { get; set; }

        /// <summary>
        /// The item identifier
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// The package ticket unit price including VAT
        /// </summary>
        public decimal UnitPriceIncVAT { get; set; }

        /// <summary>
        /// The package name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The allocated amount
        /// </summary>
        public int Amount { get; set; }

        /// <summary>
        /// Packages completed
        /// </summary>
        public int Completed { get; set; }

        /// <summary>
        /// Applications approved
        /// </summary>
        public int? Allocation { get; set; }

        /// <summary>
        /// The entry status
        /// </summary>
        public eEntryStatus Status { get; set; }

        /// <summary>
        /// Rejected reason
        /// </summary>
        public string? RejectedReason { get; set; }

        /// <summary>
        /// Position in day allocation list
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// The entry order identifier
        /// </summary>
        public int? OrderId { get; set; }

        /// <summary>
        /// Includes a free discounted admission ticket with package
        /// </summary>
        public bool IncludeDiscountedAdmissionTicket { get; set; }

        /// <summary>
        /// Layout specific information
        /// </summary>
        public List<QuestionAndAnswer>? QandAs { get; set; }
    }
}
