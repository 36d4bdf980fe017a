/*
 * Drives each checkout step component against an order built from product and quantity pairs. Each
 * test loads the order's checkout, renders one step inside the checkout, acts on its markup, then
 * reloads the checkout or reads the store to see what was kept. The discount, gift and delivery
 * steps report back through callback parameters that are captured in local variables. The payment
 * steps are judged by the address navigated to and by the order's Confirmed flag. Amounts follow
 * from an Adult entry at 25 and a programme at 8, as the summary tests also show.
 */
using Bunit;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Module.Shop.Components.Checkout;

namespace DORRIMEX.CMS.Tests.Checkout;

/// <summary>
/// The checkout page's steps on an order at the stand-in: discount codes, gift recipients,
/// delivery, and paying by credits and voucher or by card.
/// </summary>
public class CheckoutTests : CheckoutContext
{
    [Fact]
    public void An_unknown_discount_code_gives_its_message_and_a_valid_one_is_applied()
    {
        var orderId = Order((Adult, 2));
        var (toast, _) = LayoutHosts();
        var applied = false;
        // The callback only sets a flag, so the test can tell that the step told its parent a code
        // was applied, apart from the amount the order now holds.
        var step = InCheckout<_DiscountCodes>(Load(orderId), p => p.Add(c => c.OnDiscountCodeApplied, () => applied = true));

        step.Find("input").Change("NO-SUCH-CODE");
        step.Find("a.button").Click();
        // The warning comes from the unknown code. Nothing is applied yet, so applied stays false
        // until the second attempt.
        step.WaitForAssertion(() => Assert.Equal("Sorry, this promotion code is not valid for your order", step.Find("p.text-warning").TextContent));

        // The later change and click go through Act, so each runs on the renderer before the next
        // one reads the markup.
        Act(step, () => step.Find("input").Change("SUMMER10"));
        Act(step, () => step.Find("a.button").Click());
        SeesToast(toast, "Promotion code SUMMER10 applied");
        step.WaitForAssertion(() => Assert.True(applied));
        // Two Adult entries come to 50, so 45 after the code shows the discount was stored on the
        // order, read back with a fresh Load.
        Assert.Equal(45m, Load(orderId).AmountOutstanding);
    }

    [Fact]
    public void A_gift_is_saved_only_with_its_recipients_names()
    {
        var orderId = Order((HotLap, 1));
        var (toast, _) = LayoutHosts();
        var step = InCheckout<_GiftRecipients>(Load(orderId));

        step.Find("form").Submit();
        // Submitting the empty form raises one message per missing name, firstname before surname,
        // each naming the gift product.
        Assert.Equal(["You must enter the recipient's firstname for Passenger hot lap (gift)", "You must enter the recipient's surname for Passenger hot lap (gift)"],
            step.FindAll("div.validation-message").Select(m => m.TextContent));

        step.Find("input[placeholder=Firstname]").Change("Carol");
        step.Find("input[placeholder=Surname]").Change("Jones");
        step.Find("form").Submit();
        SeesToast(toast, "Recipient details saved");
        // Single requires exactly one saved recipient for the one gift item.
        var recipient = Load(orderId).GiftRecipients.Single();
        Assert.Equal(("Carol", "Jones"), (recipient.Firstname, recipient.Lastname));
    }

    [Fact]
    public void A_posted_item_offers_the_delivery_options_for_its_address_and_the_one_chosen_is_charged()
    {
        var orderId = Order((Programme, 1));
        DeliveryOptionDTO chosen = null;
        // The selection callback stores the chosen option; chosen stays null until the step raises
        // it.
        var step = InCheckout<_DeliveryMethod>(Load(orderId), p => p.Add(c => c.DeliveryOptionSelected, o => chosen = o));

        Assert.Contains("Physical Delivery", step.Markup);
        // The options are listed with their prices in the order the step shows them, and the first
        // input clicked below belongs to the first of these.
        Assert.Equal(["Royal Mail 1st class - £3.50", "International tracked - £12.00"], step.FindAll(".delivery-options label span").Select(s => s.TextContent));
        step.Find(".delivery-options input").Click();

        step.WaitForAssertion(() => Assert.Equal("Royal Mail 1st class", chosen?.Name));
        var checkout = Load(orderId);
        // The programme costs 8, so choosing the 3.50 option leaves 11.50 outstanding, and the
        // basket keeps the chosen option's name.
        Assert.Equal(("Royal Mail 1st class", 8m + 3.5m), (checkout.Basket.DeliveryOption.Name, checkout.AmountOutstanding));
    }

    [Fact]
    public void Credits_then_a_voucher_pay_the_order_which_is_confirmed_and_shown_as_a_success()
    {
        var orderId = Order((Adult, 3));
        var checkout = Load(orderId);
        // The checkout object given to the step is the one whose AmountOutstanding is watched
        // below.
        var methods = InCheckout<_PaymentMethods>(checkout);

        Assert.Contains("You have £30.00 credit available.", methods.Find(".payment-option.active p.large").TextContent);
        methods.FindAll("a.button").Single(a => a.TextContent == "Use Credit").Click();
        // Three Adult entries come to 75, and the 30 of credit leaves 45.
        methods.WaitForAssertion(() => Assert.Equal(45m, checkout.AmountOutstanding));

        // The voucher option is picked by its title, its code entered and the option's button
        // pressed, each on the renderer in turn.
        Act(methods, () => methods.FindAll("a.title").Single(a => a.TextContent.Contains("Voucher")).Click());
        Act(methods, () => methods.Find("input[placeholder='Voucher Code']").Change("GIFT-1001"));
        Act(methods, () => methods.Find(".payment-option.active .input-group-button a").Click());

        // With nothing left to pay, the page goes to the success address for this order and the
        // store marks the order confirmed.
        methods.WaitForAssertion(() => Assert.EndsWith($"/payment-success?orderId={orderId}", Uri));
        Assert.True(Store.Orders[orderId].Confirmed);
    }

    [Fact]
    public async Task A_card_payment_runs_through_the_3D_secure_checks_and_shows_the_providers_unpaid_answer()
    {
        var orderId = Order((Adult, 1));
        // The component's script module is registered so that its import succeeds; its calls back
        // into .NET are made by hand below.
        JSInterop.SetupModule("./_content/DORRIMEX.CMS.Module.Shop/Components/Checkout/_CreditCardForm_WorldPay.razor.js");
        var page = InCheckout<_CreditCardForm_WorldPay>(Load(orderId));
        var form = page.FindComponent<_CreditCardForm_WorldPay>();
        // The button text shows the form has finished loading before the provider calls begin.
        form.WaitForAssertion(() => Assert.Equal("Pay Now", form.Find("button[type=submit]").TextContent));

        // What the module reports: the provider's session, the device data, the challenge passed.
        await form.InvokeAsync(() => form.Instance.OnTokenCreated("session-from-the-hosted-fields"));
        // Once a session token arrives, the form shows the device data step, whose form posts to
        // the provider's device data address.
        var deviceData = form.FindComponent<_3DDeviceData_WorldPay>();
        Assert.EndsWith("/cardprovider/ddc", deviceData.Find("form#worldpay-ddi-form").GetAttribute("action"));
        // The device data message is passed as raw JSON with a completed profile and a true
        // status, which moves the form on to the challenge step.
        await deviceData.InvokeAsync(() => deviceData.Instance.OnReceiveDDC("{\"MessageType\":\"profile.completed\",\"SessionId\":\"s1\",\"Status\":true}"));
        var challenge = form.FindComponent<_3DChallenge_WorldPay>();
        challenge.WaitForAssertion(() => Assert.EndsWith("/cardprovider/challenge", challenge.Find(".reveal form#worldpay-challenge").GetAttribute("action")));
        // Finishing the challenge lets the payment be sent, and the provider's answer comes back
        // unpaid.
        await challenge.InvokeAsync(() => challenge.Instance.OnChallengeReceived("t1", "http://localhost"));

        // The unpaid answer shows as a validation error, the order stays unconfirmed and no
        // navigation to the success page happens.
        form.WaitForAssertion(() => Assert.Equal("Your payment was not taken. Please check your card details and try again, or use another payment method.",
            form.Find(".validation-errors li").TextContent));
        Assert.False(Store.Orders[orderId].Confirmed);
        Assert.DoesNotContain("payment-success", Uri);
    }
}
