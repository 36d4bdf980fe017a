/*
 * Drives the seat picker both from the journey step buttons and on its own. Seats are clicked
 * through OnSeatClicked, as the map's JS would call it. SomebodyElseTakes books a seat through the
 * HTTP API under a separate session, so the picker's confirm meets a seat already held. Answer
 * programs the map module's gap checks by reflection, because their result type is private to the
 * component.
 */
using System.Net.Http.Json;
using System.Reflection;
using Bunit;
using CmsServer.Model;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Components;

namespace DORRIMEX.CMS.Tests.Shop;

/// <summary>
/// Picking grandstand seats on the stand-in's map: a seat somebody else took meanwhile is asked
/// again, and the map's gap checks (answered here as the .razor.js module answers them) refuse a
/// choice that leaves a single empty seat.
/// </summary>
public class PickYourSpotTests : ShopContext
{
    /// <summary>
    /// The handle on the map's module, set up for the exact import path including its version
    /// query, so calls through that import are recorded and can be answered.
    /// </summary>
    private readonly BunitJSModuleInterop _map;

    public PickYourSpotTests() => _map = JSInterop.SetupModule("./_content/DORRIMEX.CMS.Module.Shop/Components/_PickYourSpot.razor.js?v=3");

    /// <summary>
    /// Seat ids come from Store.StableGuid over "layout1:" plus the reference; the same id is
    /// passed to OnSeatClicked and to the API.
    /// </summary>
    private static Guid Seat(string seatRef) => Store.StableGuid($"layout1:{seatRef}");

    /// <summary>
    /// Runs on the renderer's dispatcher, as a call from JS would, and is awaited so the click is
    /// handled before the test checks the result.
    /// </summary>
    private static Task Click(IRenderedComponent<_PickYourSpot> picker, string seatRef) =>
        picker.InvokeAsync(() => picker.Instance.OnSeatClicked(Seat(seatRef), seatRef));

    [Fact]
    public async Task Step_button_opens_the_map_a_seat_taken_meanwhile_is_asked_again_and_the_journey_moves_on()
    {
        AddToBasket(GrandstandSeat, 2);
        var (toast, _) = LayoutHosts();
        var changedTo = new List<int>();
        var buttons = Render<_JourneyStepButtons>(p => p
            .Add(c => c.Basket, Basket())
            .Add(c => c.Step, new CheckoutJourney.Step { Number = 2, Name = "Camping" })
            .Add(c => c.OnChangeStep, n => changedTo.Add(n)));
        buttons.Find("a.next-step").Click();
        var picker = buttons.FindComponent<_PickYourSpot>();
        picker.WaitForAssertion(() => Assert.Contains("2 seats still to select", picker.Find("h5").TextContent));

        await Click(picker, "A1");
        await Click(picker, "A2");
        // A1 is taken after being chosen here but before confirming, so the confirm finds it held.
        // A2 is kept and one seat is left to pick.
        await SomebodyElseTakes("A1");
        // The confirm button is the one without the secondary class.
        picker.Find("a.button:not(.secondary)").Click();
        toast.WaitForAssertion(() => Assert.Contains("somebody else has taken A1", toast.Markup));
        picker.WaitForAssertion(() => Assert.Contains("1 seat still to select", picker.Find("h5").TextContent));

        await Click(picker, "A3");
        picker.Find("a.button:not(.secondary)").Click();

        // With both seats held the journey moves from step 2 to 3, and the basket line lists the
        // seats in the order they were kept.
        buttons.WaitForAssertion(() => Assert.Equal([3], changedTo));
        Assert.Equal(["A2", "A3"], Basket().ItemGroups.Single().Items.Single().Spots);
    }

    [Fact]
    public async Task A_lone_gap_must_be_filled_first_and_the_last_seat_may_not_leave_one()
    {
        AddToBasket(GrandstandSeat, 2);
        var (toast, _) = LayoutHosts();
        var picker = Render<_PickYourSpot>();
        picker.WaitForAssertion(() => Assert.Contains("2 seats still to select", picker.Find("h5").TextContent));

        // While findFirstSingleGap answers B2, a click on another seat is refused and B2 is marked
        // invalid until it is chosen.
        Answer("findFirstSingleGap", Spot("B2"));
        await Click(picker, "A5");
        toast.WaitForAssertion(() => Assert.Contains("single empty place that needs to be selected first B2", toast.Markup));
        Assert.Contains(_map.Invocations["addSeatClass"], i => i.Arguments.SequenceEqual(new object[] { Seat("B2"), "invalid" }));
        await Click(picker, "B2");
        Assert.Contains("1 seat still to select", picker.Find("h5").TextContent);

        // Clearing the gap answer lets the end check decide the last seat: B3 is refused while the
        // check reports B4, and B1 passes once it reports an empty list.
        Answer("findFirstSingleGap", null);
        Answer("checkForGapsAtSelectionEnd", Spots(Spot("B4")));
        await Click(picker, "B3");
        toast.WaitForAssertion(() => Assert.Contains("this would leave a single empty place", toast.Markup));
        Answer("checkForGapsAtSelectionEnd", Spots());
        await Click(picker, "B1");
        // Selected lists seats in the order they were picked, B2 first.
        Assert.Contains("Selected: B2,B1", picker.Find("h5").TextContent);
    }

    private async Task SomebodyElseTakes(string seatRef)
    {
        // A fresh Session-Id puts the booking in a basket apart from the test's own.
        var session = Guid.NewGuid().ToString();
        async Task<HttpResponseMessage> Send(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url) { Content = JsonContent.Create(body) };
            request.Headers.Add("Session-Id", session);
            return await Server.SendAsync(request);
        }
        // The seat product is added to that basket first; the spot is then assigned to the
        // returned basket item id.
        var line = await (await Send(HttpMethod.Post, "/api/Basket/AddProductVariant?promoCode=", new { itemId = GrandstandSeat, quantityRequired = 1 }))
            .Content.ReadFromJsonAsync<AddToBasketResponseDTO>();
        (await Send(HttpMethod.Put, "/api/AllocatedAreas/Spots", new[] { new { basketItemId = line.BasketItemId, spotId = Seat(seatRef) } })).EnsureSuccessStatusCode();
    }

    // The module's gap checks return the component's private SpotDTO shape.
    private static readonly Type SpotType = typeof(_PickYourSpot).GetNestedType("SpotDTO", BindingFlags.NonPublic);

    private static object Spot(string seatRef)
    {
        // Builds an instance of the private SpotDTO with Id and Ref set, as the module's result
        // would carry them.
        var spot = Activator.CreateInstance(SpotType);
        SpotType.GetProperty("Id").SetValue(spot, Seat(seatRef));
        SpotType.GetProperty("Ref").SetValue(spot, seatRef);
        return spot;
    }

    private static object Spots(params object[] spots)
    {
        // A List of the private type, because the end check's result is read as that list type.
        var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(SpotType));
        foreach (var spot in spots) list.Add(spot);
        return list;
    }

    private void Answer(string identifier, object result)
    {
        // findFirstSingleGap returns one spot or null, and the end check returns a list, so the
        // result type depends on the identifier.
        var type = identifier == "findFirstSingleGap" ? SpotType : typeof(List<>).MakeGenericType(SpotType);
        // The generic Setup that takes a matcher and a flag is found by its parameter types, then
        // closed over the private type at run time, since code cannot name that type.
        var setup = typeof(BunitJSInteropSetupExtensions).GetMethods()
            .Single(m => m.Name == "Setup" && m.IsGenericMethod && m.GetParameters().Select(p => p.ParameterType).SequenceEqual([typeof(BunitJSInterop), typeof(InvocationMatcher), typeof(bool)]))
            .MakeGenericMethod(type);
        // The matcher selects calls by identifier; false registers the handler for matching calls
        // only, not as a catch-all.
        var handler = setup.Invoke(null, [_map, (InvocationMatcher)(i => i.Identifier == identifier), false]);
        // SetResult on the returned handler answers the matching calls with the given value.
        handler.GetType().GetMethod("SetResult").Invoke(handler, [result]);
    }
}
