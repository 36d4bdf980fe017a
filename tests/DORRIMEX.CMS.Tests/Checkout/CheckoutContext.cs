using System.Net.Http.Json;
using Bunit;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Tests.Shop;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.Checkout;

/// <summary>
/// The shop context signed in as alice, with orders made from her basket at the stand-in. The
/// checkout page (Checkout._Checkout) renders its steps only in WebAssembly, so a step is rendered
/// as the page joins it: inside the "CheckoutInfo" cascade of the CheckoutDTO the page loads.
/// </summary>
public abstract class CheckoutContext : ShopContext
{
    public static readonly Guid HotLap = new("20000000-0000-0000-0000-000000000011");

    protected CheckoutContext() => SignIn();

    /// <summary>An order made from a basket of these lines, as the summary's Checkout makes it.</summary>
    protected Guid Order(params (Guid ItemId, int Quantity)[] lines)
    {
        foreach (var (itemId, quantity) in lines)
            AddToBasket(itemId, quantity);
        return Guid.Parse(Server.PostAsync("/api/Checkout", null).Result.Content.ReadAsStringAsync().Result);
    }

    protected CheckoutDTO Load(Guid orderId) => Services.GetRequiredService<ICheckoutService>().GetCheckout(orderId).Result;

    protected IRenderedComponent<CascadingValue<CheckoutDTO>> InCheckout<T>(CheckoutDTO checkout, Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent =>
        Render<CascadingValue<CheckoutDTO>>(p => p.Add(c => c.Name, "CheckoutInfo").Add(c => c.Value, checkout).AddChildContent<T>(parameters));

    protected string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    protected void GoTo(string url) => Services.GetRequiredService<NavigationManager>().NavigateTo(url);

    protected void Pay(Guid orderId)
    {
        Server.PostAsync($"/api/Payment/Credit/{orderId}", null).Result.EnsureSuccessStatusCode();
        Assert.True(Server.PutAsync($"/api/Checkout/{orderId}", null).Result.Content.ReadFromJsonAsync<bool>().Result);
    }
}
