using System.Net.Http.Json;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Server;

/// <summary>The basket is priced from the products and refuses what stock, price and limits don't allow.</summary>
public class BasketRulesTests
{
    public const string Adult = "20000000-0000-0000-0000-000000000001";
    public const string Child = "20000000-0000-0000-0000-000000000002";
    private const string PaddockPassOutOfStock = "20000000-0000-0000-0000-000000000004";
    private const string ChampagneLoungeNoPrice = "20000000-0000-0000-0000-000000000009";

    public static async Task<AddToBasketResponseDTO> Add(HttpClient client, string itemId, int quantity, string promoCode = "")
    {
        var response = await client.PostAsJsonAsync($"/api/Basket/AddProductVariant?promoCode={promoCode}", new { itemId, quantityRequired = quantity });
        return await response.Content.ReadFromJsonAsync<AddToBasketResponseDTO>();
    }

    [Fact]
    public async Task Lines_are_priced_from_the_products_and_a_shop_promo_code_lowers_its_item()
    {
        var client = CmsServerHost.Start();

        await Add(client, Adult, 2, "ADULT20");
        var reply = await Add(client, Child, 1);

        Assert.Equal(eAddBasketResult.OK, reply.Result);
        Assert.Equal(3, reply.Basket.TotalItems);
        Assert.Equal(2 * 20.00m + 10.00m, reply.Basket.TotalPrice);
        Assert.NotNull(reply.Basket.Expiry);
    }

    [Fact]
    public async Task Stock_price_and_maximum_quantity_are_checked_and_a_refusal_changes_nothing()
    {
        var client = CmsServerHost.Start();
        var first = await Add(client, Adult, 8);

        Assert.Equal(eAddBasketResult.NoStock, (await Add(client, PaddockPassOutOfStock, 1)).Result);
        Assert.Equal(eAddBasketResult.NoPriceFound, (await Add(client, ChampagneLoungeNoPrice, 1)).Result);
        Assert.Equal(eAddBasketResult.NoStock, (await Add(client, Adult, 3)).Result);
        var change = await client.PutAsync($"/api/Basket/Change/{first.BasketItemId}/11", null);
        Assert.False(change.IsSuccessStatusCode);

        var basket = await client.GetFromJsonAsync<BasketDTO>("/api/Basket/Get");
        Assert.Equal(8, basket.TotalItems);
        Assert.Equal(8 * 25.00m, basket.TotalPrice);
    }
}
