/*
 * Extends ProductVariantDTO with basket-specific state: ids, delivery and admission flags,
 * recipients, spot choices, remove and quantity locks, optional extras, and ChildItems that nest
 * items into a tree. Its subtotals use QuantityRequired, UnitPriceIncVat and OrigUnitPriceIncVat
 * from the base type and cover this item only, not its children.
 */
using System;
using System.Collections.Generic;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class BasketItemDTO : ProductVariantDTO
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string Catergory { get; set; }
        public string Description { get; set; }

        public bool CanBeDeliveredElectronic { get; set; }
        public bool CanBePosted { get; set; }
        public bool IsBeingPosted { get; set; }
        public bool IsAdmission { get; set; }
        public bool NeedsToPickSpots { get; set; }
        public bool RecipientRequired { get; set; }
        public List<string> Receipients { get; set; }

        public List<string> Spots { get; set; }
        public string SpotName { get; set; }

        public bool IsAutomatic { get; set; }
        public bool DisableRemove { get; set; }
        public bool DisableQuantity { get; set; }
        public bool Loading { get; set; }

        public List<ProductVariantDTO> OptionalExtras { get; set; }

        /// <summary>
        /// Holds child items of the same type; BasketDTO and BasketGroupDTO walk these recursively
        /// for price and spot checks.
        /// </summary>
        public List<BasketItemDTO> ChildItems { get; set; }

        /// <summary>
        /// Clamps a zero or negative quantity to 0 and otherwise multiplies quantity by unit price,
        /// so 3 × 4.50 gives 13.50 and -1 gives 0.
        /// </summary>
        public decimal? SubTotal => this.QuantityRequired <= 0
            ? 0
            : this.QuantityRequired * this.UnitPriceIncVat;

        /// <summary>
        /// Null unless the quantity is positive and an original price exists, which keeps a missing
        /// original price apart from a real zero; for example, 2 × 12.00 gives 24.00.
        /// </summary>
        public decimal? OrigSubTotal => (this.QuantityRequired > 0 && this.OrigUnitPriceIncVat != null)
            ? this.QuantityRequired * this.OrigUnitPriceIncVat
            : null;
    }
}
