/*
 * Renders the journey page for an event with an empty step list and checks the notice. It then
 * renders the step buttons alone, with a basket, a step-one page listing an admission product, and
 * a callback recording each step asked for. The warning dialog appears in the modal host from
 * LayoutHosts, so the clicks on its buttons are made there rather than in the buttons' own markup.
 */
using Bunit;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Components;
using DORRIMEX.CMS.Module.Shop.Pages;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>The event purchase journey: its off-sale notice and its step buttons.</summary>
public class JourneyTests : ShopContext
{
    [Fact]
    public void An_event_off_sale_shows_the_notice_instead_of_the_steps()
    {
        var winterFinals = new CheckoutJourney { EventId = new("10000000-0000-0000-0000-000000000002"), EventNamePart1 = "Winter", EventNamePart2 = "Finals", Steps = [] };
        Website.WebPage.Page.Widgets.Add(winterFinals);

        var journey = Render<_Journey>(p => p.Add(c => c.PageUrl, "/winter-finals"));

        journey.WaitForAssertion(() => Assert.Contains("Unfortunately this event is now off sale", journey.Markup));
        Assert.Contains("Winter Finals", journey.Find("h1").TextContent);
    }

    [Fact]
    public void Step_one_warns_once_when_admission_is_on_sale_but_not_in_the_basket()
    {
        var admission = Product("Admission", Variant(Adult, "Adult", 25));
        admission.IsAdmission = true;
        var step = new CatalogPage { Widgets = [Listing("Shop._ProductListing", admission)] };
        var changedTo = new List<int>();
        var (_, modal) = LayoutHosts();
        var cut = Render<_JourneyStepButtons>(p => p
            .Add(c => c.Basket, Basket())
            .Add(c => c.Page, step)
            .Add(c => c.Step, new CheckoutJourney.Step { Number = 1, Name = "Tickets" })
            .Add(c => c.OnChangeStep, n => changedTo.Add(n)));

        // With admission on sale on the page and none in the basket, the next button's label
        // offers to go on without it.
        Assert.Contains("I already have admission tickets", cut.Find("a.next-step").TextContent);
        cut.Find("a.next-step").Click();
        modal.WaitForAssertion(() => Assert.Contains("You have not selected any admission tickets", modal.Find(".reveal").TextContent));
        // Choosing to add some closes the dialog without changing step, so changedTo stays empty.
        modal.FindAll(".reveal a.button").Single(a => a.TextContent == "I'll add some").Click();
        modal.WaitForAssertion(() => Assert.Empty(modal.FindAll(".reveal")));
        Assert.Empty(changedTo);

        // A second press shows the dialog again. Confirming that no tickets are needed calls
        // OnChangeStep with 2, one past the step's Number.
        cut.Find("a.next-step").Click();
        modal.WaitForAssertion(() => modal.FindAll(".reveal a.button").Single(a => a.TextContent.StartsWith("I have/do not require")).Click());
        cut.WaitForAssertion(() => Assert.Equal([2], changedTo));
    }
}
