using DORRIMEX.CMS.Common.DTOs.Basket;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    /// Represents a product variant, essentially a subset of a base product, for instance,
    /// an event product on a specific day.
    /// </summary>
    public class ProductVariantDTO
    {
        /// <summary>
        /// The variant product identifier
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// The base product identifier
        /// </summary>
        public Guid ItemId { get; set; }

        /// <summary>
        /// The internal event product link
        /// </summary>
        public Guid? EventProductId { get; set; }

        /// <summary>
        /// The display name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The product date in a ISO string format
        /// </summary>
        public string? Date { get; set; }

        /// <summary>
        /// A short text string, which can be used to describe any special instructions to the customer
        /// before they proceed to purchase this product, for example, special arrival times.
        /// </summary>
        public string? AdditionalInfo { get; set; }

        /// <summary>
        /// A custom placeholder attribute
        /// </summary>
        public string? Attribute1 { get; set; }

        /// <summary>
        /// A custom placeholder attribute
        /// </summary>
        public string? Attribute2 { get; set; }

        /// <summary>
        /// The unit price (VAT inc)
        /// </summary>
        public decimal? UnitPriceIncVat { get; set; }

        /// <summary>
        /// The original price (if the unit price has been reduced)
        /// </summary>
        public decimal? OrigUnitPriceIncVat { get; set; }

        /// <summary>
        /// A description for a price reduction (deprecated)
        /// </summary>
        public string? PriceReductionDesc { get; set; }

        /// <summary>
        /// The remaining stock available
        /// </summary>
        public int? RemainingStock { get; set; }

        /// <summary>
        /// The maximum amount allowed for purchase in one order
        /// </summary>
        public int? MaxPurchaseAmount { get; set; }

        /// <summary>
        /// The maximum number of reservations after. Useful for selling one of something like car parking,
        /// where you only want people in the queue, to buy up to 1 space.
        /// </summary>
        public int MaxReservations { get; set; }

        /// <summary>
        /// The ISO currency symbol (£, $, etc)
        /// </summary>
        public string? CurrencyCode { get; set; }

        /// <summary>
        /// Indicated the number of this product required. Deprecated. Quantity should be
        /// selected in the basket now.
        /// </summary>
        public int QuantityRequired { get; set; }

        /// <summary>
        /// Represents a hierarchical link, for example, when purchasing family tickets this is used to
        /// link the second adult product onto the first (see <see cref="BasketItemDTO"/>) for more details.
        /// </summary>
        public Guid? ParentBasketItemId { get; set; }

        /// <summary>
        /// Represents if a product is currently being added to the basket
        /// </summary>
        public bool Adding { get; set; }

        /// <summary>
        /// Represents if a product is loading its price
        /// </summary>
        public bool PriceLoading { get; set; }

        /// <summary>
        /// The display order
        /// </summary>
        public int? Order { get; set; }

        /// <summary>
        /// The gate price (clamp price) (VAT inc)
        /// </summary>
        public decimal? GatePriceIncVat { get; set; }

        /// <summary>
        /// List of sku identifiers associated with the product 
        /// </summary>
        public List<int>? Skus { get; set; }

        /// <summary>
        /// The sku name
        /// </summary>
        public string? SkuName { get; set; }

        /// <summary>
        /// The breakpoint for the product (as reported by Event Sales)
        /// </summary>
        public int? SkuShowBreakpoint { get; set; }
        
        /// <summary>
        /// List of associated pictures
        /// </summary>
        public List<PictureDTO>? Pictures { get; set; }

        /// <summary>
        /// List of additional information records that are tied to product variant. Useful
        /// for providing additional line items on the receipt, i.e. A special arrival time.
        /// </summary>
        public List<AdditionalInfoDTO>? AdditionalInfoEx { get; set; }

        /// <summary>
        /// List of parent product variant identifiers (see <see cref="BasketItemDTO"/>)
        /// </summary>
        public List<Guid>? ParentIds { get; set; }
    }
}
