// Stand-in for the CMS server, which is not in the tree: the records of its in-memory model.
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.Questionnaire;

namespace CmsServer.Model;

public class Customer
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Email { get; set; }
    /// <summary>Plain password as written in the seed; hashed at load and then cleared.</summary>
    public string Password { get; set; }
    public string PasswordHash { get; set; }
    public string Title { get; set; }
    public string Firstname { get; set; }
    public string Surname { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string MainPhone { get; set; }
    public string PassportNumber { get; set; }
    public List<AddressBookDTO> AddressBook { get; set; } = new();
    /// <summary>Data-protection option id → allowed, with the time of the last change.</summary>
    public Dictionary<int, bool> ProtectionOptions { get; set; } = new();
    public Dictionary<int, DateTime> ProtectionChanged { get; set; } = new();
    public List<int> MarketingFlags { get; set; } = new();
    public List<int> Newsletters { get; set; } = new();
    public List<CreditInfoDTO> Credits { get; set; } = new();
    public string FullName => $"{Firstname} {Surname}".Trim();
    public AddressDTO DefaultAddress => (AddressBook.FirstOrDefault(a => a.IsDefault) ?? AddressBook.FirstOrDefault())?.Address;
}

public class Voucher : VoucherInfoDTO
{
    public string OwnerEmail { get; set; }
    public string CurrencyCode { get; set; } = "GBP";
}

public class ResetToken
{
    public string Token { get; set; }
    public Customer Customer { get; set; }
    public string ReturnUrl { get; set; }
    public DateTime Expiry { get; set; }
}

public class Event
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Date { get; set; }
    public string VenueFullName { get; set; }
    public bool OnSale { get; set; } = true;
}

public class Product
{
    public Guid ItemId { get; set; }
    public Guid? BaseProductId { get; set; }
    public Guid? EventId { get; set; }
    public Guid? EventProductId { get; set; }
    public string Name { get; set; }
    public string Category { get; set; }
    public string Description { get; set; }
    public string AdditionalInfo { get; set; }
    public string Date { get; set; }
    /// <summary>Null: the product has no price and can't be added.</summary>
    public decimal? Price { get; set; }
    public decimal? GatePrice { get; set; }
    public decimal VatPercent { get; set; } = 20;
    public string CurrencyCode { get; set; } = "GBP";
    /// <summary>Null: unlimited.</summary>
    public int? Stock { get; set; }
    public int Sold { get; set; }
    public int? MaxPurchaseAmount { get; set; }
    public int MaxReservations { get; set; }
    public bool CanBeDeliveredElectronic { get; set; } = true;
    public bool CanBePosted { get; set; }
    public bool IsAdmission { get; set; }
    public bool NeedsToPickSpots { get; set; }
    public bool RecipientRequired { get; set; }
    /// <summary>Spot map the product's spots are picked on (AllocatedAreas).</summary>
    public int? LayoutId { get; set; }
    public string SkuName { get; set; }
    public List<int> Skus { get; set; }
    public int? SkuShowBreakpoint { get; set; }
    public List<PictureDTO> Pictures { get; set; }
    /// <summary>ItemIds offered as optional extras once this product is added.</summary>
    public List<Guid> OptionalExtras { get; set; } = new();
}

/// <summary>A seat or pitch map; its spots are generated row by row.</summary>
public class Layout
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string SpotName { get; set; } = "seat";
    public bool ApplyRules { get; set; }
    public List<string> Rows { get; set; } = new();
    public int Columns { get; set; }
    public List<Spot> Spots { get; set; } = new();
}

public class Spot
{
    public Guid Id { get; set; }
    public string Ref { get; set; }
    public int Row { get; set; }
    public int Column { get; set; }
}

public class DiscountCode
{
    public string Code { get; set; }
    public string Description { get; set; }
    public decimal? Percent { get; set; }
    public decimal? Amount { get; set; }
    /// <summary>Null: the whole order; otherwise only these items (and their price in the shop).</summary>
    public List<Guid> ItemIds { get; set; }
    public DateTime? ValidTo { get; set; }
}

/// <summary>Loqate-shaped row of the address-lookup stand-in.</summary>
public class LookupAddress
{
    public string Id { get; set; }
    public string Company { get; set; }
    public string Line1 { get; set; }
    public string Line2 { get; set; }
    public string City { get; set; }
    public string Province { get; set; }
    public string PostalCode { get; set; }
    public string CountryName { get; set; }
    public string CountryIso2 { get; set; }
    public string CountryIso3 { get; set; }
}

public class Business
{
    public string Name { get; set; }
    public string Address { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Vat { get; set; }
    public string CompanyNumber { get; set; }
}

public class Session
{
    public Guid Id { get; set; }
    public Customer Customer { get; set; }
    public bool KeepLoggedIn { get; set; }
    public DateTime Expiry { get; set; }
    public Basket Basket { get; } = new();
    public int Seconds => KeepLoggedIn ? 2592000 : 7200;
}

public class Basket
{
    public List<Line> Lines { get; } = new();
    public DateTime? Expiry { get; set; }
}

/// <summary>One basket (or order) line; ParentId makes it a child line (extras, insurance, tickets of a pitch).</summary>
public class Line
{
    public Guid Id { get; set; }
    public Guid? ParentId { get; set; }
    public Product Product { get; set; }
    public int Quantity { get; set; }
    public decimal? UnitPrice { get; set; }
    public decimal? OrigUnitPrice { get; set; }
    public string PriceReductionDesc { get; set; }
    /// <summary>The shop promo code the price was reduced by, so checkout does not take it off twice.</summary>
    public string PromoCode { get; set; }
    public List<AdditionalInfoDTO> Info { get; set; } = new();
    public List<Guid> SpotIds { get; set; } = new();
    public decimal Total => Quantity * (UnitPrice ?? 0);

    public Line Copy() => new()
    {
        Id = Id, ParentId = ParentId, Product = Product, Quantity = Quantity, UnitPrice = UnitPrice,
        OrigUnitPrice = OrigUnitPrice, PriceReductionDesc = PriceReductionDesc, PromoCode = PromoCode,
        Info = Info.Select(i => new AdditionalInfoDTO { Type = i.Type, Name = i.Name, Value = i.Value }).ToList(),
        SpotIds = SpotIds.ToList()
    };
}

public class Payment
{
    public long Id { get; set; }
    public DateTime Date { get; set; }
    public string Type { get; set; }
    public string Info { get; set; }
    public decimal Amount { get; set; }
}

public class Order
{
    public Guid PublicId { get; set; }
    public int Ref { get; set; }
    public Guid PrintJobId { get; set; } = Guid.NewGuid();
    public Guid SessionId { get; set; }
    public Customer Customer { get; set; }
    public List<Line> Lines { get; set; } = new();
    public string CurrencyCode { get; set; }
    public DateTime Created { get; set; }
    public DeliveryOptionDTO Delivery { get; set; }
    public string DeliveryName { get; set; }
    public AddressDTO DeliveryAddress { get; set; }
    public AddressDTO InvoiceAddress { get; set; }
    public List<DiscountCode> Promos { get; } = new();
    public List<Payment> Payments { get; } = new();
    public List<GiftRecipientDTO> Recipients { get; set; } = new();
    public List<QuestionDTO> Answers { get; set; }
    public FeedbackAnswerDTO Feedback { get; set; }
    public bool Confirmed { get; set; }
    public DateTime? ConfirmedOn { get; set; }
    public bool SuccessShown { get; set; }
}
