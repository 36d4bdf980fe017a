/*
 * Adds no members to Shop.ProductInfo; only the type name differs.
 */
namespace DORRIMEX.CMS.Common.Widgets.Retail
{
    public class RetailProduct : Shop.ProductInfo
    {
    }


}
