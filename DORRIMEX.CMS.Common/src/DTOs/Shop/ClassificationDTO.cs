/*
 * Carries a classification's integer Id and its required Name.
 */
namespace DORRIMEX.CMS.Common.DTOs.Shop;

public class ClassificationDTO
{
    public int Id { get; set; }
    public required string Name { get; set; }
}
