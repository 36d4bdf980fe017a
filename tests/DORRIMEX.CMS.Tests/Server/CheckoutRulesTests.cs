using System.Net.Http.Json;
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.Server;

/// <summary>An order owes its lines less discounts and payments; it is confirmed once, when paid.</summary>
public class CheckoutRulesTests
{
    private static async Task<Guid> Order(HttpClient client, int adults)
    {
        await BasketRulesTests.Add(client, BasketRulesTests.Adult, adults);
        var response = await client.PostAsync("/api/Checkout", null);
        return Guid.Parse(await response.Content.ReadAsStringAsync());
    }

    private static async Task<T> Put<T>(HttpClient client, string url, object body) =>
        await (await client.PutAsJsonAsync(url, body)).Content.ReadFromJsonAsync<T>();

    [Fact]
    public async Task A_discount_code_applies_once_and_an_unknown_one_not_at_all()
    {
        var client = await CmsServerHost.LoggedIn();
        var orderId = await Order(client, 4);

        Assert.Equal(ePromoCodeResult.ErrorUNKNOWN, await Put<ePromoCodeResult>(client, $"/api/Checkout/DiscountCode/{orderId}", "NO-SUCH-CODE"));
        Assert.Equal(ePromoCodeResult.Success, await Put<ePromoCodeResult>(client, $"/api/Checkout/DiscountCode/{orderId}", "SUMMER10"));
        Assert.Equal(ePromoCodeResult.ErrorUNKNOWN, await Put<ePromoCodeResult>(client, $"/api/Checkout/DiscountCode/{orderId}", "SUMMER10"));

        var checkout = await client.GetFromJsonAsync<CheckoutDTO>($"/api/Checkout/{orderId}");
        Assert.Equal(100.00m - 10.00m, checkout.AmountOutstanding);
        Assert.Single(checkout.PromoCodesApplied);
    }

    [Fact]
    public async Task Credits_and_a_voucher_pay_the_order_and_come_off_their_balances()
    {
        var client = await CmsServerHost.LoggedIn();
        var orderId = await Order(client, 3);

        var afterCredit = await (await client.PostAsync($"/api/Payment/Credit/{orderId}", null)).Content.ReadFromJsonAsync<decimal>();
        var voucher = await (await client.PostAsJsonAsync($"/api/Payment/Voucher/{orderId}", "GIFT-1001")).Content.ReadFromJsonAsync<RedeemVoucherDTO>();

        Assert.Equal(75.00m - 30.00m, afterCredit);
        Assert.Equal(ePaymentRequestResponse.Success, voucher.Result);
        Assert.Equal(0m, voucher.AmountOutstanding);
        Assert.Equal(0m, (await client.GetFromJsonAsync<List<CreditInfoDTO>>("/api/Account/Credits")).Sum(c => c.AmountRemaining));
        var vouchers = await client.GetFromJsonAsync<ListDTO<VoucherInfoDTO>>("/api/Account/Vouchers/0");
        Assert.Equal(50.00m - 45.00m, vouchers.Items.Single(v => v.Number == "GIFT-1001").Balance);
    }

    [Fact]
    public async Task An_order_is_confirmed_only_when_paid_and_confirming_twice_keeps_one_order()
    {
        var client = await CmsServerHost.LoggedIn();
        var orderId = await Order(client, 1);

        Assert.False(await Put<bool>(client, $"/api/Checkout/{orderId}", null));
        await client.PostAsync($"/api/Payment/Credit/{orderId}", null);
        Assert.True(await Put<bool>(client, $"/api/Checkout/{orderId}", null));
        Assert.True(await Put<bool>(client, $"/api/Checkout/{orderId}", null));

        var orders = await client.GetFromJsonAsync<ListDTO<OrderInfoDTO>>("/api/Account/Orders/0");
        Assert.Equal(orderId, Assert.Single(orders.Items).PublicId);
        Assert.Empty((await client.GetFromJsonAsync<BasketDTO>("/api/Basket/Get")).ItemGroups);
    }
}
