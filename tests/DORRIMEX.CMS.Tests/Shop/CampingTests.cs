/*
 * Builds a catalog page with a pitch listing and a ticket listing, renders the layout's hosts for
 * the toast and dialogs, then renders the camping options sub-page. A helper drives it by clicks
 * until the tickets dialog has been confirmed once with too few adults. Both tests start from that
 * state: one adds a second adult and confirms, the other confirms again as it is. Each then reads
 * the single basket line that results.
 */
using Bunit;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Module.Shop.Pages;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>
/// The journey's camping sub-page: the pitch listing, whose tickets dialog wants an adult for
/// every pitch before it adds the pitch with its tickets as child lines.
/// </summary>
public class CampingTests : ShopContext
{
    [Fact]
    public void A_pitch_needs_an_adult_per_pitch_and_is_added_with_its_tickets()
    {
        // With one adult for two pitches, the first press only warns, so nothing reaches the
        // basket yet.
        var (toast, cut) = TwoPitchesWithOneAdultPressed();

        toast.WaitForAssertion(() => Assert.Contains("adult camping ticket", toast.Markup));
        Assert.Empty(Basket().ItemGroups);

        cut.WaitForAssertion(() => Assert.DoesNotContain("disabled", cut.Find(".reveal a.button.expanded").ClassName));
        // The first quantity selector is the adult ticket, the first variant given. One more click
        // makes two adults for two pitches.
        cut.FindAll(".reveal .quantity-select a.add")[0].Click();
        cut.Find(".reveal a.button.expanded").Click();

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".reveal")));
        var line = Basket().ItemGroups.Single().Items.Single();
        Assert.Equal(("Camping pitch", 2), (line.Name, line.QuantityRequired));
        // Only the adult variant becomes a child line; the child ticket, left at zero, is not
        // added.
        Assert.Equal(["Adult"], line.ChildItems.Select(c => $"{c.Name}"));
        Assert.Equal(2, line.ChildItems.Single().QuantityRequired);
    }

    [Fact]
    public void After_the_warning_a_second_press_adds_the_pitch_with_fewer_adults()
    {
        var (toast, cut) = TwoPitchesWithOneAdultPressed();
        toast.WaitForAssertion(() => Assert.Contains("adult camping ticket", toast.Markup));

        cut.WaitForAssertion(() => Assert.DoesNotContain("disabled", cut.Find(".reveal a.button.expanded").ClassName));
        // The second press on the same dialog adds the pitch even though one adult covers two
        // pitches, so the warning stops the first attempt only.
        cut.Find(".reveal a.button.expanded").Click();

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".reveal")));
        var line = Basket().ItemGroups.Single().Items.Single();
        Assert.Equal(("Camping pitch", 2), (line.Name, line.QuantityRequired));
        Assert.Equal(1, line.ChildItems.Single().QuantityRequired);
    }

    /// <summary>Two allocated pitches chosen, one adult ticket in the dialog, and its button pressed once.</summary>
    private (IRenderedComponent<DORRIMEX.Blazor.Shared.UI.Components._Toast>, IRenderedComponent<_CampingOptions>) TwoPitchesWithOneAdultPressed()
    {
        var tickets = Product("Camping Tickets", Variant(CampingAdult, "Adult", 15, max: 6), Variant(CampingChild, "Child", 5, max: 6));
        var pitch = Product("Camping Pitch", Variant(CampingPitch, "Camping pitch", 30));
        pitch.ProductTypeId = 69;
        var page = new CatalogPage { Widgets = [Listing("Shop._CampingPitchListing", pitch, tickets), Listing("Shop._ProductListing", tickets)] };
        // Only the toast host is kept, so the adult warning can be read from it.
        var (toast, _) = LayoutHosts();
        var cut = Render<_CampingOptions>(p => p.Add(c => c.Page, page));

        // The clicks choose the allocated pitch option and raise the pitch count from its starting
        // one to two with a single add. They then continue to the tickets dialog, add one adult
        // and press confirm.
        cut.FindAll(".camping-options a").Single(a => a.TextContent.Contains("allocated pitch")).Click();
        cut.Find("#camping-options .quantity-select a.add").Click();
        cut.Find("#camping-options .button-container a").Click();
        cut.FindAll(".reveal .quantity-select a.add")[0].Click();
        cut.Find(".reveal a.button.expanded").Click();
        return (toast, cut);
    }
}
