namespace DORRIMEX.CMS.Common.DTOs.eDocument
{
    /// <summary>
    /// Represents the response to the request to return seat locations (not in use, deprecated)
    /// </summary>
    public class eDocumentResponseDTO
    {
        /// <summary>
        /// Represents a seat location
        /// </summary>
        public class ItemDTO
        {
            /// <summary>
            /// The seat index
            /// </summary>
            public int Index { get; set; }

            /// <summary>
            /// The order item identifier
            /// </summary>
            public Guid OrderItemId { get; set; }

            /// <summary>
            /// Name of the event the seat is on
            /// </summary>
            public string? EventName { get; set; }

            /// <summary>
            /// The product date
            /// </summary>
            public string? ProductDate { get; set; }

            /// <summary>
            /// The product category
            /// </summary>
            public string? ProductCategory { get; set; }

            /// <summary>
            /// The name of the product
            /// </summary>
            public string? ProductName { get; set; }

            /// <summary>
            /// The name of the recipient the seat is assigned
            /// </summary>
            public string? RecipientName { get; set; }

            /// <summary>
            /// Informs if the ticket has been printed
            /// </summary>
            public bool Printed { get; set; }
        }

        /// <summary>
        /// The order identifier
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// List of seats requested
        /// </summary>
        public List<ItemDTO>? Items { get; set; }
    }
}
