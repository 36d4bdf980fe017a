/*
 * A retail page widget holding base product DTOs, a view name and a RefreshedPrices flag that
 * starts false.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Retail
{
  public class ProductListing : PageWidget
  {
    public bool RefreshedPrices { get; set; } = false;
    public string View { get; set; }
    public List<ProductInfoDTO> BaseProducts { get; set; }
  }


}
