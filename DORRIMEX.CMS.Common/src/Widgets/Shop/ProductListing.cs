/*
 * A page widget listing base product DTOs with a view name, a SwapImagesOnHover flag and named
 * sub-groups, each with an image and order number.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shop
{
    public class ProductListing : PageWidget
    {
        public bool RefreshedPrices { get; set; } = false;

        public bool SwapImagesOnHover { get; set; }
        public string View { get; set; }
        public List<ProductInfoDTO> BaseProducts { get; set; }

        public List<SubGroup> SubGroups { get; set; }

        public class SubGroup
        {
            public string Name { get; set; }
            public string ImageUrl { get; set; }
            public int Order {  get; set; }

        }
    }


}
