using System;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    /// <summary>
    /// One gift recipient per order or basket item.
    /// </summary>
    public class GiftRecipientDTO
    {
        /// <summary>
        /// the order item ID or if not paid somewhere down the pipeline the basket item ID
        /// </summary>
        public Guid OrderItemId { get; set; }
        /// <summary>
        /// Catalog item ID for correct product display on front end
        /// </summary>
        public Guid CatalogItemId { get; set; }
        /// <summary>
        /// First name of the recipient
        /// </summary>
        public string Firstname { get; set; }
        /// <summary>
        /// Last name of the recipient
        /// </summary>
        public string Lastname { get; set; }
        /// <summary>
        /// limit to char is 250, this is trimmed when processed
        /// </summary>
        public string GreetingMessage { get; set; }
        /// <summary>
        /// Show the greeting message text area or not
        /// </summary>
        public bool DontShowGreetingMsgEntry { get; set; }
        /// <summary>
        /// Product name for front end display
        /// </summary>
        public string ProductName { get; set; }
    }
}
