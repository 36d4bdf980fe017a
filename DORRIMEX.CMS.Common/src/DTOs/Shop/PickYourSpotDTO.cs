/*
 * Describes spot picking on a layout: an SVG map and the basket items still awaiting spots.
 */
namespace DORRIMEX.CMS.Common.DTOs.Shop;

public class PickYourSpotDTO
{
    public bool HasMoreToPick { get; set; }
    public string? BaseProductName { get; set; }
    public string? SpotName { get; set; }
    public bool ApplyRules { get; set; }
    public int LayoutId { get; set; }
    public string? SvgMap { get; set; }
    public List<SpotToPickDTO>? SpotsToPick { get; set; }
    /// <summary>
    /// Counts entries whose SpotId is null, e.g. three entries with one picked gives 2. SpotsToPick
    /// must be set before this is read, because Count on a null list throws.
    /// </summary>
    public int SpotsStillToSelect { get => SpotsToPick!.Count(s => s.SpotId == null); }
}

public class SpotToPickDTO
{
    public Guid BasketItemId { get; set; }
    public Guid? SpotId { get; set; }
    public string? Ref { get; set; }
    public int Result { get; set; }
}
