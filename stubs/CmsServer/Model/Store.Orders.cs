// Stand-in for the CMS server, which is not in the tree: orders built from the session basket,
// their amounts, discount codes, credits, vouchers and confirmation.
using DORRIMEX.CMS.Common.DTOs.Consumer;

namespace CmsServer.Model;

public partial class Store
{
    // What the other areas do when an order is confirmed, in their own partial files.
    partial void ConfirmDisplayCar(Order o);
    partial void ConfirmTrackEntry(Order o);

    public Order CreateOrder(Session s)
    {
        var address = s.Customer.DefaultAddress;
        var order = new Order
        {
            PublicId = Guid.NewGuid(),
            Ref = NextOrderRef(),
            SessionId = s.Id,
            Customer = s.Customer,
            Lines = s.Basket.Lines.Select(l => l.Copy()).ToList(),
            CurrencyCode = s.Basket.Lines[0].Product.CurrencyCode,
            Created = DateTime.UtcNow,
            DeliveryName = s.Customer.FullName,
            DeliveryAddress = address == null ? null : new AddressDTO(address),
            InvoiceAddress = address == null ? null : new AddressDTO(address)
        };
        Orders[order.PublicId] = order;
        return order;
    }

    /// <summary>The order, when it belongs to the session's customer (or, before login, to the session).</summary>
    public Order FindOrder(Session s, Guid id) =>
        Orders.TryGetValue(id, out var o) && (o.Customer == null ? o.SessionId == s.Id : o.Customer == s.Customer) ? o : null;

    public Line FindOrderLine(Guid orderItemId, out Order order)
    {
        order = Orders.Values.FirstOrDefault(o => o.Confirmed && o.Lines.Any(l => l.Id == orderItemId));
        return order?.Lines.First(l => l.Id == orderItemId);
    }

    public static decimal LinesTotal(Order o) => o.Lines.Sum(l => l.Total);

    /// <summary>What one code takes off: a percentage or an amount of the lines it covers.</summary>
    public static decimal Discount(Order o, DiscountCode code)
    {
        decimal covered = o.Lines.Where(l => (code.ItemIds == null || code.ItemIds.Contains(l.Product.ItemId))
                                             && !string.Equals(l.PromoCode, code.Code, StringComparison.OrdinalIgnoreCase))
                                 .Sum(l => l.Total);
        return code.Percent != null ? Math.Round(covered * code.Percent.Value / 100, 2) : Math.Min(covered, code.Amount ?? 0);
    }

    public static decimal DiscountTotal(Order o) => Math.Min(LinesTotal(o), o.Promos.Sum(c => Discount(o, c)));

    /// <summary>Lines + delivery − discounts − payments taken, never below 0.</summary>
    public static decimal Outstanding(Order o) =>
        Math.Max(0, LinesTotal(o) + (o.Delivery?.UnitPriceIncVAT ?? 0) - DiscountTotal(o) - o.Payments.Sum(p => p.Amount));

    public void AddPayment(Order o, string type, decimal amount, string info = null) =>
        o.Payments.Add(new Payment { Id = NextPaymentId(), Date = DateTime.UtcNow, Type = type, Amount = amount, Info = info });

    public List<DORRIMEX.CMS.Common.DTOs.Account.CreditInfoDTO> LiveCredits(Customer c, string currency) =>
        c?.Credits.Where(p => p.AmountRemaining > 0 && p.CurrencyCode == currency && (p.ExpiryDate == null || p.ExpiryDate > DateTime.UtcNow))
            .OrderBy(p => p.ExpiryDate ?? DateTime.MaxValue).ThenBy(p => p.DateAdded).ToList() ?? new();

    /// <summary>Takes the customer's credit pots (soonest expiry first) off the amount owed.</summary>
    public decimal UseCredit(Order o)
    {
        decimal taken = 0;
        foreach (var pot in LiveCredits(o.Customer, o.CurrencyCode))
        {
            decimal take = Math.Min(pot.AmountRemaining, Outstanding(o) - taken);
            if (take <= 0) break;
            pot.AmountRemaining -= take;
            taken += take;
        }
        if (taken > 0) AddPayment(o, "Credit", taken);
        return Outstanding(o);
    }

    /// <summary>Takes a voucher's balance off the amount owed; false when it can't be used.</summary>
    public bool UseVoucher(Order o, string number)
    {
        var v = Data.Vouchers.FirstOrDefault(x => string.Equals(x.Number, number?.Trim(), StringComparison.OrdinalIgnoreCase));
        decimal take = Math.Min(v?.Balance ?? 0, Outstanding(o));
        if (v == null || take <= 0 || v.CurrencyCode != o.CurrencyCode || v.ExpiryDate < DateTime.UtcNow) return false;
        v.Balance -= take;
        if (v.Balance == 0) v.Redeemed = DateTime.UtcNow;
        AddPayment(o, "Voucher", take, v.Number);
        return true;
    }

    /// <summary>
    /// Confirms a paid order once: the stock and spots become sold and the live basket of the
    /// order's session is emptied. A second call changes nothing. False while money is owed.
    /// </summary>
    public bool Confirm(Order o)
    {
        if (o.Confirmed) return true;
        if (Outstanding(o) > 0) return false;
        foreach (var line in o.Lines)
        {
            line.Product.Sold += line.Quantity;
            foreach (var spot in line.SpotIds)
            {
                SpotHolds.Remove(spot);
                SpotsSold[spot] = o.Ref;
            }
        }
        o.Confirmed = true;
        o.ConfirmedOn = DateTime.UtcNow;
        ConfirmDisplayCar(o);
        ConfirmTrackEntry(o);
        if (Sessions.TryGetValue(o.SessionId, out var s)) ClearBasket(s.Basket);
        return true;
    }
}
