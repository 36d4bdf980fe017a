using DORRIMEX.CMS.Common.DTOs.Basket;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    /// <summary>
    /// Data for the order confirmation page.
    /// </summary>
    public class CheckoutSuccessDTO
    {
        /// <summary>
        /// indicates if the receipts and stuff have already been sent
        /// if this is true the page should not resend the email / gift cards
        /// </summary>
        public bool AlreadySent { get; set; }

        /// <summary>
        /// The current state of the users basket
        /// </summary>
        public BasketDTO Basket { get; set; }

        /// <summary>
        /// Order ref number for display to the user
        /// </summary>
        public int OrderRef { get; set; }

        /// <summary>
        /// Internal order id
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// List of optional questions to control the feedback form
        /// </summary>
        public List<FeedbackDTO> FeedbackOptions { get; set; }

        /// <summary>
        /// If there is any BMW products in the order
        /// </summary>
        public bool HasBMW { get; set; }

        /// <summary>
        /// One feedback question; Options are the choices shown under it.
        /// </summary>
        public class FeedbackDTO
        {
            /// <summary>
            /// Name for display on the front end
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Trigger to say if it should show "Additional information" box
            /// </summary>
            public bool NeedAdditional { get; set; }
            /// <summary>
            /// The choices offered for this question.
            /// </summary>
            public List<string> Options { get; set; }
        }
    }
}
