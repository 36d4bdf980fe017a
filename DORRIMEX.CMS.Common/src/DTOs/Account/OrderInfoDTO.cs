/*
 * Summarises one order for an account: its ids, order date, posting and tracking details and
 * whether electronic documents exist. Its items are grouped as BasketGroupDTO lists, so the same
 * per-group flags and currency logic used for baskets applies.
 */
using System;
using System.Collections.Generic;
using DORRIMEX.CMS.Common.DTOs.Basket;

namespace DORRIMEX.CMS.Common.DTOs.Account
{
    public class OrderInfoDTO
    {
        public int OrderId { get; set; }

        public Guid PublicId { get; set; }

        public Guid PrintJobPublicId { get; set; }

        public DateTime DateOrdered { get; set; }

        public Boolean HasEDocuments { get; set; }

        public bool OldSystemBooking { get; set; }

        public bool IsPosting { get; set; }
        public string TrackingNumber { get; set; }

        public String Summary { get; set; }

        public List<BasketGroupDTO> ItemGroups { get; set; }
    }
}
