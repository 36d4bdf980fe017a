using System.Net.Http.Json;
using Bunit;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>
/// The program's services on the stand-in (ProgramContext), with the stand-in's seeded Summer
/// Classic products as the shop pages list them, priced as GetProductDataV1 answers (the
/// components load prices only in the browser).
/// </summary>
public abstract class ShopContext : ProgramContext
{
    public static readonly Guid Adult = new("20000000-0000-0000-0000-000000000001");
    public static readonly Guid PaddockPass = new("20000000-0000-0000-0000-000000000004");
    public static readonly Guid GrandstandSeat = new("20000000-0000-0000-0000-000000000005");
    public static readonly Guid CampingPitch = new("20000000-0000-0000-0000-000000000006");
    public static readonly Guid CampingAdult = new("20000000-0000-0000-0000-000000000007");
    public static readonly Guid CampingChild = new("20000000-0000-0000-0000-000000000008");
    public static readonly Guid ChampagneLounge = new("20000000-0000-0000-0000-000000000009");
    public static readonly Guid Programme = new("20000000-0000-0000-0000-000000000010");

    public static ProductVariantDTO Variant(Guid itemId, string name, decimal? price, int? stock = 100, int? max = null, decimal? orig = null) => new()
    {
        ItemId = itemId, Name = name, UnitPriceIncVat = price, OrigUnitPriceIncVat = orig, RemainingStock = stock,
        MaxPurchaseAmount = max, QuantityRequired = 1, CurrencyCode = "GBP"
    };

    public static ProductInfoDTO Product(string name, params ProductVariantDTO[] variants) => new() { Name = name, CurrencyCode = "GBP", Variants = variants.ToList() };

    public static ProductListing Listing(string template, params ProductInfoDTO[] products) =>
        new() { Template = template, View = "Shop._StandardView", BaseProducts = products.ToList() };

    /// <summary>Adds to the session's basket at the stand-in, as an earlier page would have.</summary>
    protected AddToBasketResponseDTO AddToBasket(Guid itemId, int quantity) =>
        Server.PostAsJsonAsync("/api/Basket/AddProductVariant?promoCode=", new { itemId, quantityRequired = quantity }).Result
            .Content.ReadFromJsonAsync<AddToBasketResponseDTO>().Result;

    protected BasketDTO Basket() => Server.GetFromJsonAsync<BasketDTO>("/api/Basket/Get").Result;

    /// <summary>The layout's toast and global modal, which show the messages of the component under test.</summary>
    protected (IRenderedComponent<_Toast> Toast, IRenderedComponent<_Modal> Modal) LayoutHosts() =>
        (Render<_Toast>(), Render<_Modal>(p => p.Add(m => m.IsGlobal, true)));
}
