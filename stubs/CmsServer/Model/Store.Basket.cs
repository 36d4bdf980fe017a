// Stand-in for the CMS server, which is not in the tree: the session basket, priced from the
// products, with stock, maximum-quantity and currency checks and an expiry.
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;

namespace CmsServer.Model;

public partial class Store
{
    private Dictionary<Guid, (Layout Layout, Spot Spot)> _spotIndex;

    public int BasketMinutes => Data.BasketMinutes ?? 30;

    public Product FindProduct(Guid itemId) => Data.Products.FirstOrDefault(p => p.ItemId == itemId);

    public Event FindEvent(Guid? id) => id == null ? null : Data.Events.FirstOrDefault(e => e.Id == id);

    public Layout FindLayout(int? id) => Data.Layouts.FirstOrDefault(l => l.Id == id);

    public (Layout Layout, Spot Spot) FindSpot(Guid spotId)
    {
        _spotIndex ??= Data.Layouts.SelectMany(l => l.Spots.Select(s => (l, s))).ToDictionary(x => x.s.Id, x => x);
        return _spotIndex.TryGetValue(spotId, out var found) ? found : default;
    }

    public DiscountCode FindCode(string code) =>
        string.IsNullOrWhiteSpace(code) ? null : Data.DiscountCodes.FirstOrDefault(d =>
            string.Equals(d.Code, code.Trim(), StringComparison.OrdinalIgnoreCase) && (d.ValidTo == null || d.ValidTo > DateTime.UtcNow));

    /// <summary>Stock left to sell: stock less sold less what every live basket holds; null = unlimited.</summary>
    public int? Remaining(Product p) =>
        p.Stock - p.Sold - Sessions.Values.SelectMany(s => s.Basket.Lines).Where(l => l.Product == p).Sum(l => l.Quantity);

    /// <summary>The product's price, reduced when the promo code names this item.</summary>
    public (decimal? Price, decimal? Orig, string Desc, string Code) Price(Product p, string promoCode)
    {
        var code = FindCode(promoCode);
        if (p.Price == null || code?.ItemIds?.Contains(p.ItemId) != true)
            return (p.Price, null, null, null);
        decimal reduced = code.Percent != null
            ? Math.Round(p.Price.Value * (100 - code.Percent.Value) / 100, 2)
            : Math.Max(0, p.Price.Value - (code.Amount ?? 0));
        return (reduced, p.Price, code.Description, code.Code);
    }

    /// <summary>
    /// Adds the variants to the basket, all or none. A variant with ParentBasketItemId becomes a
    /// child line; a new line takes the variant's Id when the client chose one.
    /// </summary>
    public eAddBasketResult AddToBasket(Session s, IEnumerable<ProductVariantDTO> variants, string promoCode, out Line last)
    {
        last = null;
        var undo = new List<(Line Line, int Quantity, bool Added)>();
        foreach (var v in variants)
        {
            var result = AddLine(s.Basket, v, promoCode, undo, out last);
            if (result != eAddBasketResult.OK)
            {
                foreach (var (line, qty, added) in Enumerable.Reverse(undo))
                {
                    if (added) s.Basket.Lines.Remove(line);
                    else line.Quantity = qty;
                }
                last = null;
                return result;
            }
        }
        s.Basket.Expiry = DateTime.UtcNow.AddMinutes(BasketMinutes);
        return eAddBasketResult.OK;
    }

    private eAddBasketResult AddLine(Basket b, ProductVariantDTO v, string promoCode, List<(Line, int, bool)> undo, out Line line)
    {
        line = null;
        var p = FindProduct(v.ItemId);
        if (p == null || v.QuantityRequired <= 0) return eAddBasketResult.NoItemFound;
        var (price, orig, desc, code) = Price(p, promoCode);
        if (price == null) return eAddBasketResult.NoPriceFound;
        if (b.Lines.Any(l => l.Product.CurrencyCode != p.CurrencyCode)) return eAddBasketResult.DifferenceCurrencyInBasket;
        if (v.ParentBasketItemId != null && b.Lines.All(l => l.Id != v.ParentBasketItemId)) return eAddBasketResult.NoItemFound;
        int own = b.Lines.Where(l => l.Product == p).Sum(l => l.Quantity);
        if (own + v.QuantityRequired > p.MaxPurchaseAmount || v.QuantityRequired > Remaining(p)) return eAddBasketResult.NoStock;

        bool plain = v.AdditionalInfoEx == null || v.AdditionalInfoEx.Count == 0;
        line = b.Lines.FirstOrDefault(l => l.Product == p && l.ParentId == v.ParentBasketItemId && l.UnitPrice == price
                                           && plain && l.Info.Count == 0 && (v.Id == null || v.Id == l.Id));
        if (line != null)
        {
            undo.Add((line, line.Quantity, false));
            line.Quantity += v.QuantityRequired;
            return eAddBasketResult.OK;
        }
        line = new Line
        {
            Id = v.Id is Guid id && id != Guid.Empty && b.Lines.All(l => l.Id != id) ? id : Guid.NewGuid(),
            ParentId = v.ParentBasketItemId,
            Product = p,
            Quantity = v.QuantityRequired,
            UnitPrice = price,
            OrigUnitPrice = orig,
            PriceReductionDesc = desc,
            PromoCode = code,
            Info = v.AdditionalInfoEx?.ToList() ?? new()
        };
        b.Lines.Add(line);
        undo.Add((line, 0, true));
        return eAddBasketResult.OK;
    }

    public eAddBasketResult ChangeQuantity(Session s, Line line, int quantity)
    {
        if (quantity <= 0)
        {
            RemoveLine(s.Basket, line);
            return eAddBasketResult.OK;
        }
        int delta = quantity - line.Quantity;
        int own = s.Basket.Lines.Where(l => l.Product == line.Product).Sum(l => l.Quantity);
        if (delta > 0 && (own + delta > line.Product.MaxPurchaseAmount || delta > Remaining(line.Product)))
            return eAddBasketResult.NoStock;
        line.Quantity = quantity;
        foreach (var spot in line.SpotIds.Skip(quantity).ToList()) ReleaseSpot(line, spot);
        s.Basket.Expiry = DateTime.UtcNow.AddMinutes(BasketMinutes);
        return eAddBasketResult.OK;
    }

    /// <summary>Removes the line with its child lines, releasing their spots.</summary>
    public void RemoveLine(Basket b, Line line)
    {
        foreach (var child in b.Lines.Where(l => l.ParentId == line.Id).ToList()) RemoveLine(b, child);
        foreach (var spot in line.SpotIds.ToList()) ReleaseSpot(line, spot);
        b.Lines.Remove(line);
        if (b.Lines.Count == 0) b.Expiry = null;
    }

    public void ClearBasket(Basket b)
    {
        foreach (var line in b.Lines.ToList()) RemoveLine(b, line);
        b.Expiry = null;
    }

    public void ReleaseSpot(Line line, Guid spotId)
    {
        line.SpotIds.Remove(spotId);
        if (SpotHolds.TryGetValue(spotId, out var holder) && holder == line.Id) SpotHolds.Remove(spotId);
    }

    #region DTOs

    public BasketDTO BasketDto(Session s) => BasketDto(s.Basket.Lines, s.Basket.Expiry);

    /// <summary>Lines grouped by event; child lines nested under their parent.</summary>
    public BasketDTO BasketDto(List<Line> lines, DateTime? expiry, Order order = null)
    {
        var groups = lines.Where(l => l.ParentId == null || lines.All(p => p.Id != l.ParentId))
            .GroupBy(l => l.Product.EventId)
            .Select(g =>
            {
                var ev = FindEvent(g.Key);
                return new BasketGroupDTO
                {
                    EventId = g.Key,
                    Name = ev?.Name ?? "Shop",
                    VenueFullName = ev?.VenueFullName,
                    Items = g.Select(l => ItemDto(l, lines, order)).ToList()
                };
            }).ToList();
        var d = order?.Delivery;
        return new BasketDTO
        {
            Result = eAddBasketResult.OK,
            Expiry = lines.Count > 0 ? expiry : null,
            ItemGroups = groups,
            DeliveryOption = d == null ? null : new BasketItemDTO
            {
                Id = d.Id, ItemId = d.Id, Name = d.Name, Description = d.Description, UnitPriceIncVat = d.UnitPriceIncVAT,
                QuantityRequired = 1, CurrencyCode = order.CurrencyCode, Spots = new(), Receipients = new(), ChildItems = new(), OptionalExtras = new()
            }
        };
    }

    public BasketItemDTO ItemDto(Line l, List<Line> lines, Order order = null)
    {
        var p = l.Product;
        var info = l.Info ?? new();
        return new BasketItemDTO
        {
            Id = l.Id,
            ParentId = l.ParentId,
            ParentBasketItemId = l.ParentId,
            ItemId = p.ItemId,
            EventProductId = p.EventProductId,
            Name = p.Name,
            Date = p.Date,
            AdditionalInfo = p.AdditionalInfo,
            Catergory = p.Category,
            Description = p.Description,
            UnitPriceIncVat = l.UnitPrice,
            OrigUnitPriceIncVat = l.OrigUnitPrice,
            PriceReductionDesc = l.PriceReductionDesc,
            GatePriceIncVat = p.GatePrice,
            RemainingStock = Remaining(p),
            MaxPurchaseAmount = p.MaxPurchaseAmount,
            MaxReservations = p.MaxReservations,
            CurrencyCode = p.CurrencyCode,
            QuantityRequired = l.Quantity,
            Skus = p.Skus,
            SkuName = p.SkuName,
            SkuShowBreakpoint = p.SkuShowBreakpoint,
            Pictures = p.Pictures,
            AdditionalInfoEx = info,
            CanBeDeliveredElectronic = p.CanBeDeliveredElectronic,
            CanBePosted = p.CanBePosted,
            IsBeingPosted = p.CanBePosted && order?.Delivery is { Electronic: false },
            IsAdmission = p.IsAdmission,
            NeedsToPickSpots = p.NeedsToPickSpots && l.SpotIds.Count < l.Quantity,
            RecipientRequired = p.RecipientRequired,
            Spots = l.SpotIds.Select(id => FindSpot(id).Spot?.Ref).ToList(),
            SpotName = FindLayout(p.LayoutId)?.SpotName,
            Receipients = order?.Recipients.Where(r => r.OrderItemId == l.Id).Select(r => $"{r.Firstname} {r.Lastname}".Trim()).ToList() ?? new(),
            DisableRemove = info.Any(i => i.Type == eAdditionalInfoType.DisableRemove),
            DisableQuantity = info.Any(i => i.Type == eAdditionalInfoType.DisableQuantity),
            OptionalExtras = new(),
            ChildItems = lines.Where(c => c.ParentId == l.Id).Select(c => ItemDto(c, lines, order)).ToList()
        };
    }

    public ProductVariantDTO VariantDto(Product p, string promoCode = null)
    {
        var (price, orig, desc, _) = Price(p, promoCode);
        return new ProductVariantDTO
        {
            ItemId = p.ItemId, EventProductId = p.EventProductId, Name = p.Name, Date = p.Date, AdditionalInfo = p.AdditionalInfo,
            UnitPriceIncVat = price, OrigUnitPriceIncVat = orig, PriceReductionDesc = desc, GatePriceIncVat = p.GatePrice,
            RemainingStock = Remaining(p), MaxPurchaseAmount = p.MaxPurchaseAmount, MaxReservations = p.MaxReservations,
            CurrencyCode = p.CurrencyCode, QuantityRequired = 1, Skus = p.Skus, SkuName = p.SkuName,
            SkuShowBreakpoint = p.SkuShowBreakpoint, Pictures = p.Pictures, AdditionalInfoEx = new()
        };
    }

    public AddToBasketResponseDTO AddResponse(Session s, eAddBasketResult result, Line line) => new()
    {
        Result = result,
        BasketItemId = line?.Id ?? Guid.Empty,
        Basket = BasketDto(s),
        OptionalExtras = line == null ? new() : line.Product.OptionalExtras.Select(FindProduct).Where(p => p != null).Select(p => VariantDto(p)).ToList()
    };

    #endregion
}
