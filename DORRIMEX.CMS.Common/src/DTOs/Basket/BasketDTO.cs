/*
 * Models a basket as groups of items, where each item may hold child items. Totals, currency and
 * flags are derived on every read from ItemGroups and DeliveryOption. Nothing is cached, so each
 * getter walks the groups again and reflects the current lists. Each derived getter falls back to
 * null, zero or false when ItemGroups is null, and several rely on BasketGroupDTO for per-group
 * checks.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class BasketDTO 
    {
        /// <summary>
        /// Takes the currency from the first group only, which in turn takes it from its first
        /// item; null when there are no groups or the first group is empty.
        /// </summary>
        public string CurrencyCode => this.ItemGroups?.FirstOrDefault()?.CurrencyCode;
        /// <summary>
        /// Starts as OK rather than the type's default value 0, which eAddBasketResult does not
        /// name.
        /// </summary>
        public eAddBasketResult Result { get; set; } = eAddBasketResult.OK;

        public DateTime? Expiry { get; set; }

        public List<BasketGroupDTO> ItemGroups { get; set; }
        public BasketItemDTO DeliveryOption { get; set; }

        /// <summary>
        /// Adds each item's QuantityRequired to its direct children's, one level deep only; an item
        /// of 2 with children of 1 and 3 counts as 6. Every group's Items must be non-null, or Sum
        /// throws.
        /// </summary>
        public int TotalItems => this.ItemGroups?.Sum(a => a.Items.Sum(b => b.QuantityRequired + (b.ChildItems?.Sum(c => c.QuantityRequired) ?? 0))) ?? 0;
        /// <summary>
        /// Prices the items of every level (each with its child items), plus DeliveryOption once,
        /// whatever its quantity. For example, 2 × 10.00 with a child item 1 × 5.00 and delivery
        /// 3.50 gives 28.50. Null when ItemGroups is null.
        /// </summary>
        public decimal? TotalPrice
        {
            get
            {
                // Stays null when there are no groups, and because null plus a price is still
                // null, adding the delivery option below cannot turn that into a number.
                var baseTotal = this.ItemGroups?.Sum(a => ItemsTotal(a.Items));
                if (this.DeliveryOption != null)
                    return baseTotal + this.DeliveryOption.UnitPriceIncVat;

                return baseTotal;
            }
        }
        /// <summary>
        /// Recurses through child items at every depth and treats a null list as 0. An item whose
        /// quantity times price is null adds 0 itself, but its children still count, so a
        /// null-price item with a child of 1 × 5.00 adds 5.00.
        /// </summary>
        private static decimal ItemsTotal(List<BasketItemDTO> items) => items?.Sum(b => (b.QuantityRequired * b.UnitPriceIncVat ?? 0) + ItemsTotal(b.ChildItems)) ?? 0;
        /// <summary>
        /// A null ItemGroups, or a group with null Items, counts as not loading.
        /// </summary>
        public bool AnyItemsLoading => this.ItemGroups?.Any(a => a.Items?.Any(b => b.Loading) ?? false) ?? false;
        /// <summary>
        /// True when any group has no item that can be delivered electronically.
        /// </summary>
        public bool HasPostageRequiredItems => this.ItemGroups?.Any(a => a.CanBeDeliveredElectronic == false) ?? false;
        public bool HasAnyAdmissionItems => this.ItemGroups?.Any(a => a.HasAnyAdmissionItems) ?? false;
        /// <summary>
        /// Delegates to each group, which searches its child items at any depth.
        /// </summary>
        public bool NeedsToPickSpots => this.ItemGroups?.Any(a => a.NeedsToPickSpots) ?? false;
        public string NeedsToPickSpotName
        {
            get
            {
                if (this.ItemGroups == null)
                    return null;

                // Looks only in the first group that needs spots and takes the SpotName of its
                // first top-level item flagged as needing one.
                string res = this.ItemGroups.FirstOrDefault(a => a.NeedsToPickSpots)?.Items?.FirstOrDefault(b => b.NeedsToPickSpots)?.SpotName;

                // A missing or empty name falls back to the direct child items of that group's
                // top-level items, searching one level deep only.
                if (string.IsNullOrEmpty(res))
                    return this.ItemGroups.FirstOrDefault(a => a.NeedsToPickSpots)?.Items?.Where(a => a.ChildItems != null).SelectMany(a=>a.ChildItems)?.FirstOrDefault(b => b.NeedsToPickSpots)?.SpotName;

                return res;
            }
        }
    }
}
