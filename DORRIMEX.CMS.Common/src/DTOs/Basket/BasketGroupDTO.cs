/*
 * Derives per-group flags and currency from the group's Items for BasketDTO and OrderInfoDTO. The
 * four Any-based flags need Items to be non-null, while CurrencyCode tolerates null.
 * NeedsToPickSpots searches the item tree to any depth through a private recursive helper.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class BasketGroupDTO
    {
        public Guid? EventId { get; set; }
        public string Name { get; set; }
        public string VenueFullName { get; set; }
        public List<BasketItemDTO> Items { get; set; }

        /// <summary>
        /// Each of these flags is true when at least one item has it set, so an empty Items list
        /// gives false for all four.
        /// </summary>
        public bool CanBeDeliveredElectronic => Items.Any(a => a.CanBeDeliveredElectronic);
        public bool CanBePosted => Items.Any(a => a.CanBePosted);
        public bool IsBeingPosted => Items.Any(a => a.IsBeingPosted);
        public bool HasAnyAdmissionItems => Items.Any(a => a.IsAdmission);

        public bool NeedsToPickSpots => CheckForNeedToPickSpot(this.Items);

        /// <summary>
        /// Uses the first item's currency; null for null or empty Items.
        /// </summary>
        public string CurrencyCode => this.Items?.FirstOrDefault()?.CurrencyCode;

        /// <summary>
        /// Depth-first: checks the current level first, then recurses into each item's ChildItems,
        /// skipping null or empty lists because null &gt; 0 is false. For example, unflagged item A
        /// with unflagged child B whose child C is flagged returns true after two recursive calls.
        /// </summary>
        private bool CheckForNeedToPickSpot(List<BasketItemDTO> items)
        {
            if (items.Any(a => a.NeedsToPickSpots))
                return true;

            var childItemGroups = items.Where(a => a.ChildItems?.Count > 0).ToList();
            foreach (var child in childItemGroups)
            {
                if (CheckForNeedToPickSpot(child.ChildItems))
                    return true;
            }

            return false;
        }
    }
}
