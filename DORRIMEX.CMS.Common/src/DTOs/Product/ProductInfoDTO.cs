using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    /// Represents all the display information about a product (including its variants)
    /// </summary>
    public class ProductInfoDTO
    {
        /// <summary>
        /// The unique identifier of the product being displayed
        /// </summary>
        public Guid BaseProductId { get; set; }

        /// <summary>
        /// The category/group for the product
        /// </summary>
        public string? Category { get; set; }

        /// <summary>
        /// The product name
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// A short text string, which can be used to describe any special instructions to the customer
        /// before they proceed to purchase this product, for example, special arrival times.
        /// </summary>
        public string? AdditionalInfo { get; set; }

        /// <summary>
        /// A more detailed description for the product
        /// </summary>
        public string? Description { get; set; }

        /// <summary>
        /// The ISO currency code for this product
        /// </summary>
        public string? CurrencyCode { get; set; }

        /// <summary>
        /// Indicates if an image must be supplied for this product
        /// </summary>
        public bool UseImage { get; set; }

        /// <summary>
        /// The images attached to this product
        /// </summary>
        public List<PictureDTO>? Pictures { get; set; }

        /// <summary>
        /// The product variants
        /// </summary>
        public List<ProductVariantDTO>? Variants { get; set; }

        /// <summary>
        /// Indicates if this is an admission product
        /// </summary>
        public bool IsAdmission { get; set; }

        /// <summary>
        /// The display order
        /// </summary>
        public int? Order { get; set; }

        /// <summary>
        /// The venues related to this product
        /// </summary>
        public List<WidgetItem> Venues { get; set; } = new List<WidgetItem>();

        /// <summary>
        /// The product type identifier
        /// </summary>
        public int ProductTypeId { get; set; }

        /// <summary>
        /// The product's URL (this is deprecated)
        /// </summary>
        public string? Url { get; set; }

        /// <summary>
        /// A custom placeholder attribute
        /// </summary>
        public string? Attribute1 { get; set; }

        /// <summary>
        /// A custom placeholder attribute
        /// </summary>
        public string? Attribute2 { get; set; }

        /// <summary>
        /// If this is false then the product's variants will be displayed
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// The image overlay text
        /// </summary>
        public string? Caption { get; set; }

        /// <summary>
        /// The group identifier, this is sed to group together the same type of product and typically
        /// used to display a select list of variants (e.g. pick a day)
        /// </summary>
        public string? SubGroup { get; set; }

        /// <summary>
        /// The override image
        /// </summary>
        public PictureDTO? ImageOverride { get; set; } = new PictureDTO();
    }
}
