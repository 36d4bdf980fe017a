namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    ///   Represents stock information for a product variant including sales
    ///   quantities and the maximum available stock.
    /// </summary>
    public class ProductStockDTO
    {
        /// <summary>
        ///   The unique identifier of the stock item.
        /// </summary>
        public int SkuId { get; set; }

        /// <summary>
        ///   The display name of the stock item.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        ///   The total stock capacity.
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        ///   The threshold at which a low stock indicator should be shown.
        /// </summary>
        public int? ShowBreakpoint { get; set; }

        /// <summary>
        ///   The number of items already sold.
        /// </summary>
        public int? TotalSold { get; set; }

        /// <summary>
        ///   The number of items currently held in basket.
        /// </summary>
        public int? TotalInBasket { get; set; }
    }
}
