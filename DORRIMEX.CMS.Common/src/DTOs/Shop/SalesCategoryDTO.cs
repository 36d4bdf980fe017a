/*
 * Carries a sales category's Guid Id and its required Name.
 */
namespace DORRIMEX.CMS.Common.DTOs.Shop;

public class SalesCategoryDTO
{
    public Guid Id { get; set; }
    public required string Name { get; set; }
}
