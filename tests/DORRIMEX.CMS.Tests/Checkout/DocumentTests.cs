/*
 * Renders the post-order widgets on their own. One is the payment success page for a paid order,
 * reached through its address with the orderId query. The other is the e-sign widget for a sales
 * agreement named by the id in its address. A second render of the success page, after the
 * feedback, sends the browser home. The e-sign test changes the mocked signature pad's result
 * between tries.
 */
using Bunit;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Checkout;
using DORRIMEX.CMS.Module.Shop.Widgets.Checkout;
using DORRIMEX.CMS.Module.Shop.Widgets.SAF;

namespace DORRIMEX.CMS.Tests.Checkout;

/// <summary>
/// After the order: the payment success page, and signing a sales agreement (Shop.SAF._ESign).
/// The receipt and e-documents widgets render only in WebAssembly: Account/OrderDocumentsTests.
/// </summary>
public class DocumentTests : CheckoutContext
{
    [Fact]
    public void Success_page_shows_the_order_takes_the_feedback_and_is_shown_once()
    {
        var orderId = Order((Adult, 1));
        Pay(orderId);
        GoTo($"/payment-success?orderId={orderId}");
        var page = Render<_PaymentSuccess>(p => p.Add(c => c.Widget, new PaymentSuccess()));

        // The reference shown is the order's number, not its Guid.
        page.WaitForAssertion(() => Assert.Equal("Your order reference is 100001", page.Find("p:has(b)").TextContent));
        Assert.Equal("Adult", page.Find(".basket-item .product-name").TextContent);
        page.Find("input[id='Search engine']").Change("Search engine");
        page.FindAll("a.button").Single(a => a.TextContent == "Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Thank you for your feedback.", page.Markup));
        Assert.Equal("Search engine", Store.Orders[orderId].Feedback.Answer);

        // A second visit to the same success address goes to the home page, so the page is shown
        // only once.
        var again = Render<_PaymentSuccess>(p => p.Add(c => c.Widget, new PaymentSuccess()));
        again.WaitForAssertion(() => Assert.Equal("http://localhost/", Uri));
    }

    [Fact]
    public void A_sales_agreement_is_not_signed_without_a_signature_and_shows_as_signed_after_signing()
    {
        // The pad module's getSignature result is set up once here and changed between the two
        // clicks.
        var pad = JSInterop.SetupModule("./_content/DORRIMEX.CMS.Module.Shop/Widgets/SAF/_eSign.razor.js?v=1");
        var signature = pad.Setup<string>("getSignature");
        // An empty signature counts as unsigned, so the first click only raises the toast asking
        // for a signature.
        signature.SetResult("");
        var (toast, _) = LayoutHosts();
        GoTo("/sales-agreement?id=60000000-0000-0000-0000-000000000001");
        var page = Render<_eSign>(p => p.Add(c => c.Widget, new PageWidget()));

        page.WaitForAssertion(() => Assert.Equal("Signature Required", page.Find(".info-message").TextContent));
        page.Find("a.button.large").Click();
        SeesToast(toast, "Please sign in the box provided.");

        signature.SetResult("data:image/png;base64,iVBORw0KGgo=");
        page.Find("a.button.large").Click();
        // The signature returned by the module is shown back in a confirmation dialog.
        page.WaitForAssertion(() => Assert.Equal("data:image/png;base64,iVBORw0KGgo=", page.Find(".sig-confirm img").GetAttribute("src")));
        page.FindAll(".reveal a.button").Single(a => a.TextContent.Contains("Yes")).Click();

        // Confirming in the dialog signs the agreement, and the page then thanks the signer and
        // shows the signature image.
        page.WaitForAssertion(() => Assert.StartsWith("Thank you for signing this Sales Agreement.", page.Find(".info-message .confirmed").TextContent));
        Assert.NotNull(page.Find("#signature-image"));
    }
}
