/*
 * Renders the summary step with a basket read from the server and runs its continue flow. The
 * success button opens a dialog whose action button appears only once the prerequisite box is
 * ticked. The first test follows the flow to the checkout address and reads the order id from it.
 * The second breaks the basket and then the session before continuing, and checks each toast.
 */
using Bunit;
using Summary = DORRIMEX.CMS.Module.Shop.Components.Checkout._Summary;

namespace DORRIMEX.CMS.Tests.Checkout;

/// <summary>
/// The summary step (Shop._Summary shows it to a signed-in customer): recommendations, the
/// prerequisites to tick, and Checkout making the order from the basket.
/// </summary>
public class SummaryTests : CheckoutContext
{
    /// <summary>
    /// Used by both tests: clicks continue, checks the dialog has no button before the tick, ticks
    /// the box and presses the button that then appears.
    /// </summary>
    private IRenderedComponent<Summary> Continue(IRenderedComponent<Summary> summary)
    {
        summary.WaitForElement(".cell.large-7 a.button.success");
        Act(summary, () => summary.Find(".cell.large-7 a.button.success").Click());
        summary.WaitForElement(".reveal input[type=checkbox]");
        Assert.Empty(summary.FindAll(".reveal a.button"));
        Act(summary, () => summary.Find(".reveal input[type=checkbox]").Change(true));
        Act(summary, () => summary.Find(".reveal a.button").Click());
        return summary;
    }

    [Fact]
    public void Summary_recommends_the_extras_and_checkout_makes_the_order_once_the_prerequisites_are_ticked()
    {
        AddToBasket(Adult, 2);
        var summary = Render<Summary>(p => p.Add(c => c.Basket, Basket()));
        summary.WaitForAssertion(() => Assert.Equal(["Paddock pass", "Official programme"], summary.FindAll(".recommended-product .title").Select(t => t.TextContent)));

        Continue(summary);

        // The order id is the text after orderId= in the address, and two Adult entries give 50.
        summary.WaitForAssertion(() => Assert.Contains("/checkout?orderId=", Uri));
        var checkout = Load(Guid.Parse(Uri.Split("orderId=")[1]));
        Assert.Equal(50m, checkout.AmountOutstanding);
    }

    [Fact]
    public void Checkout_shows_why_no_order_was_made_for_an_emptied_basket_and_a_lost_session()
    {
        AddToBasket(Adult, 1);
        var basket = Basket();
        // The basket is emptied on the server after it was read, so the rendered summary still
        // holds its item.
        Server.DeleteAsync("/api/Basket").Result.EnsureSuccessStatusCode();
        var (toast, _) = LayoutHosts();
        var summary = Continue(Render<Summary>(p => p.Add(c => c.Basket, basket)));
        SeesToast(toast, "Unfortunately it looks like your basket might have expired. Please refresh the page and try agan");

        // Signing off leaves the dialog open. Pressing its button again now fails on the session,
        // and no checkout address is reached.
        Server.PostAsync("/api/Account/LogOff", System.Net.Http.Json.JsonContent.Create(new { allSessions = false })).Result.EnsureSuccessStatusCode();
        Act(summary, () => summary.Find(".reveal a.button").Click());
        SeesToast(toast, "Unfortunately it looks like your session might have expired. Please refresh the page and try agan");
        Assert.DoesNotContain("/checkout", Uri);
    }
}
