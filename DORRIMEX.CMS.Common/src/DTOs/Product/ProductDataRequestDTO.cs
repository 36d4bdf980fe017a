/*
 * Carries per-item pricing and stock data for the item identified by ItemId. Every value except
 * ItemId and MaxReservations is nullable, so absent data stays distinct from zero.
 */
namespace DORRIMEX.CMS.Common.DTOs.Product;

public class ProductDataRequestDTO
{
    public Guid ItemId { get; set; }
    public decimal? UnitPriceIncVAT { get; set; }
    public decimal? OrigPriceIncVAT { get; set; }
    public string? PriceReductionDesc { get; set; }
    public int? StockRemaining { get; set; }
    public decimal? GatePriceIncVat { get; set; }
    public string? SkuName { get; set; }
    public List<int>? Skus { get; set; }
    public int? SkuShowBreakpoint { get; set; }
    public int MaxReservations { get; set; }
}
