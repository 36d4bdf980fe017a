/*
 * Defines product variants and how a cart item groups them. ProductVariantDTO describes one
 * variant with its price, VAT value, type code, quantity rules and chosen Quantity.
 * CartItemVariantDTO holds three groupings of such variants, each keyed by an int, and beside each
 * grouping a decimal total.
 */
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Product;

public class CartItemVariantDTO
{
    /// <summary>
    /// Each total is a separate property and is never derived from its grouping here, so code that
    /// sets one must set the other.
    /// </summary>
    public IGrouping<int, ProductVariantDTO>? AdditionalFees { get; set; }
    public decimal AdditionalFeesTotal { get; set; }
    public IGrouping<int, ProductVariantDTO>? FreebiesFees { get; set; }
    public decimal FreebiesFeesTotal { get; set; }
    public IGrouping<int, ProductVariantDTO>? UpgradeFees { get; set; }
    public decimal UpgradeFeesTotal { get; set; }
    public string? UpgradeText { get; set; }
}

public class ProductVariantDTO
{
    public int Id { get; set; }
    /// <summary>
    /// Required, so every object initializer must supply it.
    /// </summary>
    public required string ShortDescription { get; set; }
    public decimal Price { get; set; }
    public bool UserEditable { get; set; }
    public bool AutoDeselect { get; set; }
    public bool ResetQuantityOnDeselect { get; set; }
    public eProductVariantTypeCode VariantTypeCode { get; set; }
    public string? Comment { get; set; }
    public int ProductVariantVariantTypeId { get; set; }
    public bool HideIfZero { get; set; }
    public int? AutoDeselectDays { get; set; }
    public decimal VatValue { get; set; }

    public string? QuantityCaption { get; set; }
    public int? QuantityLimit { get; set; }
    public int? MultipleQuantity { get; set; }

    public int Quantity { get; set; } = 0;
}
