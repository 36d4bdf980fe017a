/*
 * A page widget for one product DTO, a view name, a RefreshedPrices flag starting false and a
 * venue list starting empty.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shop
{
    public class ProductInfo : PageWidget
    {

        public bool RefreshedPrices { get; set; } = false;
        public string View { get; set; }
        public ProductInfoDTO Product { get; set; }
        public List<WidgetItem> Venues { get; set; } = new List<WidgetItem>();

    }
}
