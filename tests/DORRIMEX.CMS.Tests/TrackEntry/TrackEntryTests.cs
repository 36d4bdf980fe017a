/*
 * Drives the track-entry pages and widgets against the in-process CMS server and checks both what
 * renders and what the server then holds. A test signs a seeded customer in over the shared
 * HttpClient, or books a place the way the form would. It then opens a URL through the
 * NavigationManager and renders App or a single widget. Every click or change after the first load
 * goes through Act, so it runs on the renderer after any pending load. Results are read back with
 * Get, which makes the HTTP call off the renderer's context, or from the server's Store. Messages
 * are checked on the single toast rendered in the constructor.
 */
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Client;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Module.TrackEntry.Pages;
using DORRIMEX.CMS.Module.TrackEntry.Widgets;
using DORRIMEX.CMS.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using SelreDor = DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor;

namespace DORRIMEX.CMS.Tests.TrackEntry;

/// <summary>
/// The track-entry jobs through their components as the program joins them, on the stand-in with
/// its seeded events and order groups: the generic order group (order 90001) and the SelreDor one.
/// </summary>
public class TrackEntryTests : ProgramContext
{
    /// <summary>
    /// Order-group ids seeded on the server. The first belongs to the generic group and the second
    /// to the SelreDor group; both are used in page URLs and in Order() lookups.
    /// </summary>
    private const string GenericOrder = "e6000000-0000-0000-0000-000000000001", SelreDorOrder = "e6000000-0000-0000-0000-000000000002";
    /// <summary>
    /// Check-in slot ids. The tests below find the first in the generic order's first slot and the
    /// second in the SelreDor order's first slot.
    /// </summary>
    private const string AliceSlot = "e7000000-0000-0000-0000-000000000001", AliceSelreDorSlot = "e7000000-0000-0000-0000-000000000021";
    private readonly IRenderedComponent<_Toast> _toast;

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own toast, rendered before
    /// any widget raises a message.
    /// </summary>
    public TrackEntryTests() => _toast = Render<_Toast>();

    private void SeesToast(string text) => SeesToast(_toast, text);

    /// <summary>
    /// Must be called before the component is rendered: App's router and the widgets that read an
    /// id from the query string take the URL at that point.
    /// </summary>
    private void Open(string url) => Services.GetRequiredService<NavigationManager>().NavigateTo(url);

    /// <summary>
    /// Matches the trimmed text exactly. First throws when no button matches, so a missing button
    /// fails the test at this call.
    /// </summary>
    private static IElement Button<T>(IRenderedComponent<T> c, string text) where T : IComponent =>
        c.FindAll("a.button").First(a => a.TextContent.Trim() == text);

    /// <summary>
    /// The stand-in's answer, read off the renderer's context: the in-process server would
    /// continue on it while this waits.
    /// </summary>
    private T Get<T>(string url) => Task.Run(() => Server.GetFromJsonAsync<T>(url)).Result;

    /// <summary>
    /// The tests index the result as Events.Single().Groups[g].Slots[s], so they rely on the seeded
    /// order having exactly one event.
    /// </summary>
    private OrderManageDTO Order(string id) => Get<OrderManageDTO>("/api/TrackEntry/Order/" + id);

    /// <summary>The demo page as the client reads it, put where the page component finds its widgets.</summary>
    private void LoadPage(string path) =>
        Website.WebPage.Page = JsonSerializer.Deserialize<CatalogPage>(Server.GetStringAsync($"/demo/pages{path}.json").Result, new JsonSerializerOptions(JsonSerializerDefaults.Web));

    /// <summary>Books the Navarra test day place as the booking form does.</summary>
    private void BookNavarraPlace() => Server.PostAsJsonAsync("/api/Basket/AddTrackEntry/e2000000-0000-0000-0000-000000000031", new
    {
        itemId = "e3000000-0000-0000-0000-000000000311", quantityRequired = 1,
        additionalInfoEx = new object[]
        {
            new { type = eAdditionalInfoType.Meter, name = "Group", value = "Semi exclusive session" },
            new { type = eAdditionalInfoType.DateTime, name = "Driver", value = "Lewis Hill" },
            new { type = eAdditionalInfoType.SelectableText1, name = "Firstname", value = "Lewis" },
            new { type = eAdditionalInfoType.SelectableText2, name = "Surname", value = "Hill" },
            new { type = eAdditionalInfoType.ServicingPlanned, value = "Driver" },
            new { type = eAdditionalInfoType.Template }
        }
    }).Result.EnsureSuccessStatusCode();

    [Fact]
    public void Event_page_opens_in_its_track_entry_layout()
    {
        // The URL is set before App renders, so the router opens the event page instead of the
        // home page.
        Open("/track-entry/summer-track-day");

        var app = Render<App>();

        // App loads the page data asynchronously, so the heading is awaited rather than read at
        // once.
        app.WaitForAssertion(() => Assert.Contains("Summer Track Day", app.Find("main#main.track-entry h1").TextContent));
        Assert.Equal(["Novice", "Experienced"], app.FindAll(".group-view h2").Select(h => h.TextContent));
        // Availability arrives after the groups are drawn, hence a second wait; only one of the
        // two groups shows a places-left line.
        app.WaitForAssertion(() => Assert.Equal(["Only 4 place(s) left"], app.FindAll(".group-view p.sold-out").Select(p => p.TextContent)));
        // The event layout draws the header once, not once from the layout and again from the
        // page.
        Assert.Single(app.FindAll("header#header"));
    }

    [Fact]
    public void Calendar_filters_the_events_by_class_and_venue()
    {
        // An empty PageWidget is enough for the calendar, which loads its events itself.
        var calendar = Render<_Calendar>(p => p.Add(c => c.Widget, new PageWidget()));
        // Queries again on each call, so each assertion sees the latest render instead of a stale
        // element list.
        string[] Events() => calendar.FindAll(".event-name a").Select(a => a.TextContent).ToArray();
        // All four seeded events are listed before any filter is applied.
        calendar.WaitForAssertion(() => Assert.Equal(4, Events().Length));

        calendar.InvokeAsync(() => calendar.FindAll("a.filter-item").First(a => a.TextContent == "Open Pit Lane").Click()).Wait();
        calendar.WaitForAssertion(() => Assert.Equal(["Bike Open Pit Lane"], Events()));

        // Resets the class filter first, so the venue filter alone narrows the list.
        calendar.InvokeAsync(() => calendar.FindAll("a.filter-item").First(a => a.TextContent == "All Events").Click()).Wait();
        // The second multi-select is the venue list; picking one venue leaves the two events held
        // there.
        calendar.InvokeAsync(() => calendar.FindAll(".multi-select")[1].QuerySelectorAll("li.item").First(li => li.TextContent.Contains("Silverdale Park")).Click()).Wait();
        calendar.WaitForAssertion(() => Assert.Equal(["Navarra Test Day", "SelreDor Corporate Day"], Events()));
    }

    [Fact]
    public void Event_place_is_booked_for_the_driver_with_an_extra()
    {
        // _EventInfo finds its widgets on Website.WebPage.Page, so the demo page JSON is loaded
        // there before rendering.
        LoadPage("/track-entry/navarra-test-day");
        var page = Render<_EventInfo>(p => p.Add(c => c.PageUrl, "/track-entry/navarra-test-day"));
        // The booking button stays disabled until the event has loaded, so the test waits for an
        // enabled one.
        page.WaitForElement(".button-container a.button:not(.disabled)");
        Act(page, () => page.Find(".button-container a.button:not(.disabled)").Click());

        page.WaitForElement("form a.button");
        // Submitting the empty form produces all four required-field messages, in the form's
        // order.
        Act(page, () => page.Find("form a.button").Click());
        Assert.Equal(["You must enter the Driver firstname", "You must enter the Driver surname", "You must select the Car make", "You must enter the Car model"],
            page.FindAll(".validation-message").Select(m => m.TextContent));

        Act(page, () => page.Find("#txtName").Change("Lewis"));
        Act(page, () => page.Find("#txtSurname").Change("Hill"));
        Act(page, () => page.Find("#txtMake").Change("Porsche"));
        Act(page, () => page.Find("#txtModel").Change("Cayman"));
        // With the four fields filled, the form closes and the optional extras are offered.
        Act(page, () => page.Find("form a.button").Click());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("form")));
        Assert.Equal(["Additional driver", "Live timing"], page.FindAll(".track-entry-optional-extras .name").Select(n => n.TextContent));

        // The first extra opens a dialog with two text inputs, for first name and surname; the
        // last dialog button confirms it.
        Act(page, () => page.FindAll(".track-entry-optional-extras .button-container a.button")[0].Click());
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".reveal input[type=text]").Count));
        Act(page, () => page.FindAll(".reveal input[type=text]")[0].Change("Max"));
        Act(page, () => page.FindAll(".reveal input[type=text]")[1].Change("Hill"));
        Act(page, () => page.FindAll(".reveal a.button").Last().Click());
        SeesToast("Product added to basket");

        // A single group with a single item: the place, which carries the extra as a child item.
        var place = Get<BasketDTO>("/api/Basket/Get").ItemGroups.Single().Items.Single();
        // Driver details are stored as the first name and surname joined by a space, and the
        // vehicle as make and model joined the same way.
        Assert.Equal("Lewis Hill", place.AdditionalInfoEx.Single(i => i.Type == eAdditionalInfoType.Driver).Value);
        Assert.Equal("Porsche Cayman", place.AdditionalInfoEx.Single(i => i.Type == eAdditionalInfoType.Vehicle).Value);
        Assert.Equal("Max Hill", place.ChildItems.Single().AdditionalInfoEx.Single(i => i.Type == eAdditionalInfoType.EntryName).Value);
    }

    [Fact]
    public void Summary_of_a_Navarra_booking_goes_on_to_the_insurance()
    {
        // Sign-in comes first, so the booked place belongs to the signed-in customer's basket.
        SignIn();
        BookNavarraPlace();
        // The summary page that the layouts' Checkout button opens.
        Open("/summary");
        var summary = Render<App>();
        // The summary loads the basket before its continue button appears.
        summary.WaitForElement(".cell.large-7 a.button.success");
        // Continuing opens a dialog that needs its checkbox ticked before the confirm button moves
        // on.
        Act(summary, () => summary.Find(".cell.large-7 a.button.success").Click());
        Act(summary, () => summary.Find(".reveal input[type=checkbox]").Change(true));
        Act(summary, () => summary.Find(".reveal a.button").Click());

        // The summary's next step is the insurance page.
        summary.WaitForAssertion(() => Assert.EndsWith("/insurance", Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public void Insurance_is_added_for_the_driver_then_the_checkout_opens()
    {
        SignIn();
        BookNavarraPlace();
        var insurance = Render<_Insurance>(p => p.Add(c => c.Widget, new PageWidget()));
        // The page reports an error until every booked driver has insurance.
        insurance.WaitForAssertion(() => Assert.Contains("Please add insurance for every driver", insurance.Find("section p.error").TextContent));

        Act(insurance, () => Button(insurance, "Add insurance").Click());
        Act(insurance, () => insurance.Find("input[type=date]").Change("1990-04-02"));
        // The third text input in the dialog is the DNI field, as the stored DNI below shows.
        Act(insurance, () => insurance.FindAll(".reveal input[type=text]")[2].Change("12345678Z"));
        // The option's text carries a suffix after "Federation insurance -", but its value is what
        // the select submits.
        Act(insurance, () => insurance.Find("select").Change(insurance.FindAll("option").First(o => o.TextContent.StartsWith("Federation insurance -")).GetAttribute("value")));
        Act(insurance, () => Button(insurance, "Save").Click());

        // The error clears once the only driver is insured.
        insurance.WaitForAssertion(() => Assert.Empty(insurance.FindAll("p.error")));
        var driver = Get<BasketDTO>("/api/Basket/Get").ItemGroups.Single().Items.Single();
        // Insurance is stored as a child item of the driver's place, and the DNI as additional
        // info on the place itself.
        Assert.Equal("Federation insurance", driver.ChildItems.Single().Name);
        Assert.Equal("12345678Z", driver.AdditionalInfoEx.Single(i => i.Type == eAdditionalInfoType.DNI).Value);

        // The success button creates the order and opens the checkout with its id.
        Act(insurance, () => insurance.Find("section a.button.success").Click());
        insurance.WaitForAssertion(() => Assert.Contains("/checkout?orderId=", Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public void Insurance_checks_report_each_missing_detail_and_the_age_bands()
    {
        SignIn();
        BookNavarraPlace();
        var insurance = Render<_Insurance>(p => p.Add(c => c.Widget, new PageWidget()));
        insurance.WaitForElement("section p.error");
        Act(insurance, () => Button(insurance, "Add insurance").Click());
        // A date of birth 70 years back puts the driver in the oldest age band, so only the
        // options checked below are offered.
        Act(insurance, () => insurance.Find("input[type=date]").Change(DateTime.Today.AddYears(-70).ToString("yyyy-MM-dd")));
        IElement Field(int n) => insurance.FindAll(".reveal input[type=text]")[n];
        // The first name arrives filled from the booking, so it is cleared to reach that check.
        Act(insurance, () => Field(0).Change(""));
        // Checks run one at a time: first name, then DNI, then option, then insurance company.
        // Each Save reports only the first failing check.
        Act(insurance, () => Button(insurance, "Save").Click());
        SeesToast("Please enter the driver's firstname");
        Act(insurance, () => Field(0).Change("Lewis"));
        Act(insurance, () => Button(insurance, "Save").Click());
        SeesToast("Please enter the driver's DNI / passport number");
        Act(insurance, () => Field(2).Change("12345678Z"));
        Act(insurance, () => Button(insurance, "Save").Click());
        SeesToast("Please select an insurance option");

        // At 70 only the not-licensed band and the driver's own policy can be had.
        Assert.Equal(["Federation insurance - N/A"], insurance.FindAll("option[disabled]").Select(o => o.TextContent));
        // The driver's own policy then needs an insurance company, which is left empty here.
        Act(insurance, () => insurance.Find("select").Change(insurance.FindAll("option").First(o => o.TextContent.StartsWith("Own insurance")).GetAttribute("value")));
        Act(insurance, () => Button(insurance, "Save").Click());
        SeesToast("Please enter the insurance company");
        // None of the refused Saves added an insurance child item to the place.
        Assert.Empty(Get<BasketDTO>("/api/Basket/Get").ItemGroups.Single().Items.Single().ChildItems);
    }

    [Fact]
    public void Order_manage_invites_a_participant_refuses_an_email_already_invited_and_removes_a_participant()
    {
        SignIn();
        // The manage widget takes the order-group id from the URL's query string.
        Open("/track-entry/order?id=" + GenericOrder);
        var manage = Render<DORRIMEX.CMS.Module.TrackEntry.Widgets._OrderManage>(p => p.Add(c => c.Widget, new PageWidget()));
        // The second slot, found again on each call because the rows render again after each
        // action.
        IElement Tom() => manage.FindAll(".slot")[1];

        manage.WaitForElements(".slot");
        // Inviting someone else opens an email field on that row.
        Act(manage, () => Tom().QuerySelectorAll("a.button").First(a => a.TextContent.Contains("Invite someone else")).Click());
        // This address is already invited on a different booking for the same event, so the server
        // refuses it and the row keeps its email field.
        Act(manage, () => Tom().QuerySelector("input[type=email]").Change("carol@example.com"));
        Act(manage, () => Tom().QuerySelectorAll("a.button").First(a => a.TextContent.Contains("Send Check-in Email")).Click());
        SeesToast("This email address has already been invited on a different booking for this event, one person can only be assigned to one activity.");

        Act(manage, () => Tom().QuerySelector("input[type=email]").Change("tom@example.com"));
        Act(manage, () => Tom().QuerySelectorAll("a.button").First(a => a.TextContent.Contains("Send Check-in Email")).Click());
        // An accepted invite shows its invitation date on the row.
        manage.WaitForAssertion(() => Assert.Contains("Invited On:", Tom().TextContent));
        // The server now holds the invited email and an invitation date on the second slot of the
        // first group.
        var invited = Order(GenericOrder).Events.Single().Groups[0].Slots[1].MainParticipant;
        Assert.Equal("tom@example.com", invited.Email);
        Assert.NotNull(invited.Invited);

        // Removing asks for confirmation in a separate button before anything is sent.
        Act(manage, () => Tom().QuerySelectorAll("a.button").First(a => a.TextContent.Contains("Remove this participants details")).Click());
        Act(manage, () => Button(manage, "Remove Participant").Click());
        // The slot stays in the group, but its main participant loses its id.
        manage.WaitForAssertion(() => Assert.Null(Order(GenericOrder).Events.Single().Groups[0].Slots[1].MainParticipant.Id));
    }

    [Fact]
    public void Participant_checks_in_and_is_checked_in_afterwards()
    {
        SignIn();
        // A visitor in the UK: the address lookups start on the browser's region.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
        Open("/check-in?id=" + AliceSlot);
        // The check-in widget reads the slot id from the URL opened above.
        var checkIn = Render<DORRIMEX.CMS.Module.TrackEntry.Widgets._CheckIn>(p => p.Add(c => c.Widget, new PageWidget()));
        // Both address lookups have taken the visitor's country (and handed their address to the form).
        checkIn.WaitForAssertion(() => Assert.Equal(2, checkIn.FindAll(".country-select").Count(c => c.TextContent.Contains("United Kingdom"))));
        // The lookups render again on their own (a search timer), so each field is found and changed on the renderer.
        foreach (var (id, value) in new[] { ("#txtEmail", "alice.walker@example.com"), ("#txtPhone", "07700 900123"), ("#txtDob", "1988-03-04"), ("#txtNOKName", "Peter"), ("#txtNOKLastName", "Walker"), ("#txtNOKPhone", "07700 900456"), ("#txtNOKRel", "Father") })
            Act(checkIn, () => checkIn.Find(id).Change(value));
        // Two address lookups, handled in turn. After n clicks on the manual-entry link, n + 1
        // address forms are on screen, and index n is the one just opened.
        for (var n = 0; n < 2; n++)
        {
            Act(checkIn, () => checkIn.FindAll("a").First(a => a.TextContent == "Click here").Click());
            checkIn.WaitForAssertion(() => Assert.Equal(n + 1, checkIn.FindAll("#AddressLine1").Count));
            Act(checkIn, () => checkIn.FindAll("#AddressLine1")[n].Change("1 Meadow Lane"));
            Act(checkIn, () => checkIn.FindAll("#AddressPostcode")[n].Change("NS1 4AB"));
        }
        // The lookups hand their address to the form once their country is set, which may come late.
        checkIn.WaitForAssertion(() =>
        {
            // The click is inside the retried assertion, so it is repeated until the only
            // remaining error is the declaration, once both addresses have reached the form.
            checkIn.Find("a.button.large").Click();
            Assert.Equal(["You must agree to the participant declartion"], checkIn.FindAll(".validation-errors .validation-message").Select(m => m.TextContent));
        });

        Act(checkIn, () => checkIn.Find("#chkAgree").Change(true));
        Act(checkIn, () => checkIn.Find("a.button.large").Click());

        // Check-in stores a check-in date on the first slot of the first group.
        checkIn.WaitForAssertion(() => Assert.NotNull(Order(GenericOrder).Events.Single().Groups[0].Slots[0].MainParticipant.CheckedIn));
    }

    [Fact]
    public void Check_in_link_opened_by_another_customer_says_whom_it_is_for()
    {
        // A different seeded customer opens the first customer's check-in link.
        SignIn("bob@example.com");
        Open("/check-in?id=" + AliceSlot);
        var checkIn = Render<DORRIMEX.CMS.Module.TrackEntry.Widgets._CheckIn>(p => p.Add(c => c.Widget, new PageWidget()));

        // The error names both the invited address and the signed-in one, and no form is shown.
        checkIn.WaitForAssertion(() => Assert.Equal("This invite link is for alice@example.com. You are currently logged in with bob@example.com", checkIn.Find("p.error").TextContent));
        Assert.Empty(checkIn.FindAll("form"));
    }

    [Fact]
    public void SelreDor_sign_in_asks_the_email_first_and_registers_a_new_one()
    {
        // No sign-in here: the session starts signed out, which the login flow needs.
        var login = Render<SelreDor._Login>();
        // An empty email is refused in a toast before anything is sent.
        Button(login, "Enter").Click();
        SeesToast("Please enter your email address");

        Act(login, () => login.Find("#email").Change("new.driver@example.com"));
        Act(login, () => Button(login, "Enter").Click());
        // An email with no account leads to the registration step instead of a password prompt.
        login.WaitForAssertion(() => Assert.Contains("You dont have an account with us", login.Markup));
        Act(login, () => Button(login, "Register").Click());
        SeesToast("Please enter your password");

        // The password is entered with an input event rather than a change event.
        Act(login, () => login.Find("input[type=password]").Input("Password123!"));
        Act(login, () => Button(login, "Register").Click());

        // Registering signs the session in, as the server's session answer shows.
        login.WaitForAssertion(() => Assert.Equal(eLoginStatus.Active,
            Get<DORRIMEX.CMS.Common.DTOs.Account.LoginResponseDTO>("/api/Account/GetSession").LoginStatus));
    }

    [Fact]
    public void SelreDor_order_asks_the_mandatory_answers_refuses_a_duplicate_invite_and_moves_dragged_participants_and_spectators()
    {
        SignIn();
        // This widget takes the order-group id as a parameter rather than from the URL.
        var manage = Render<SelreDor._OrderManage>(p => p.Add(c => c.OrderGroupId, Guid.Parse(SelreDorOrder)));
        manage.WaitForElement("section.questions");

        // Saving with no answers lists three mandatory questions and stores nothing.
        Act(manage, () => Button(manage, "Save").Click());
        manage.WaitForAssertion(() => Assert.Equal(3, manage.FindAll(".validation-errors li").Count));
        Assert.Empty(Store.OrderGroupAnswers);

        // One answer for each mandatory question: a text field, a nullable switch and a select.
        Act(manage, () => manage.Find("section.questions input[type=text]").Change("Acme"));
        Act(manage, () => manage.FindAll(".switch-nullable a").First(a => a.TextContent == "No").Click());
        Act(manage, () => manage.Find("section.questions select").Change("Fish"));
        Act(manage, () => Button(manage, "Save").Click());
        SeesToast("Saved successfully");
        // Five answers are stored in question order, with the two optional ones left null.
        Assert.Equal(["Acme", "No", "Fish", null, null], Store.OrderGroupAnswers[Guid.Parse(SelreDorOrder)].Select(q => q.Answer));

        // A refused invite leaves Mark's row open for another email.
        IElement Mark() => manage.FindAll(".participant-info")[1];
        Act(manage, () => Mark().QuerySelector("input[type=email]").Change("dave@example.com"));
        // The address is already invited elsewhere for this event, so the invite is refused and
        // the row still offers the invite button.
        Act(manage, () => Mark().QuerySelectorAll("a.button").First(a => a.TextContent == "Invite Participant").Click());
        SeesToast("This email address has already been invited on a different booking for this event, one person can only be assigned to one activity.");
        manage.WaitForAssertion(() => Assert.Contains("Invite Participant", Mark().TextContent));

        // Move mode makes the participant rows draggable; Draggable finds a row by the start of
        // its input's value.
        Act(manage, () => Button(manage, "Move Participants between groups").Click());
        IElement Draggable(string name) => manage.FindAll(".participant-info[draggable=true]").First(d => d.QuerySelector("input").GetAttribute("value").StartsWith(name));
        // Dropping one participant on another moves the dragged one into that participant's group.
        // The server's groups are then compared as the group name followed by its slots' first
        // names.
        Act(manage, () => Draggable("Mark").DragStart());
        Act(manage, () => Draggable("Dave").Drop());

        manage.WaitForAssertion(() => Assert.Equal(["Morning session: Alice, Dave", "Afternoon session: Mark"],
            Order(SelreDorOrder).Events.Single().Groups.Select(g => g.Name + ": " + string.Join(", ", g.Slots.Select(s => s.MainParticipant.Firstname)))));
        // The screen shows the moved participant in the second group too, not only the server.
        manage.WaitForAssertion(() => Assert.Contains("Mark", manage.FindAll(".group")[1].InnerHtml));

        // Participant move mode is left before spectator move mode is entered.
        Act(manage, () => Button(manage, "Cancel Move Mode").Click());
        Act(manage, () => Button(manage, "Move Spectators between groups").Click());
        Act(manage, () => Draggable("Jane").DragStart());
        // A spectator dropped on the second group's drop area becomes an additional participant of
        // a slot in that group. The check finds that slot by the spectator's first name.
        Act(manage, () => manage.FindAll(".drop-area")[1].Drop());
        manage.WaitForAssertion(() => Assert.Equal("Mark", Order(SelreDorOrder).Events.Single().Groups[1].Slots
            .Single(s => s.AdditionalParticipants.Any(p => p.Firstname == "Jane")).MainParticipant.Firstname));

        // Moved on screen, Jane can be moved back.
        manage.WaitForAssertion(() => Assert.Contains("Jane", manage.FindAll(".group")[1].InnerHtml));
        Act(manage, () => Draggable("Jane").DragStart());
        // Dropping it on the first drop area brings it back to a slot in the first group.
        Act(manage, () => manage.FindAll(".drop-area")[0].Drop());
        manage.WaitForAssertion(() => Assert.Equal("Alice", Order(SelreDorOrder).Events.Single().Groups[0].Slots
            .Single(s => s.AdditionalParticipants.Any(p => p.Firstname == "Jane")).MainParticipant.Firstname));
    }

    [Fact]
    public void SelreDor_participant_checks_in_with_the_driving_answers()
    {
        SignIn();
        // The SelreDor check-in also takes its slot id from the URL and gets no widget parameter.
        Open("/selredor/check-in?id=" + AliceSelreDorSlot);
        var checkIn = Render<SelreDor._CheckIn>();
        // The form appears only after the slot has loaded.
        checkIn.WaitForElement("#txtPhone");
        foreach (var (id, value) in new[] { ("#txtEmail", "alice.walker@example.com"), ("#txtPhone", "07700 900123"), ("#txtDob", "1988-03-04"), ("#txtNOKName", "Peter"), ("#txtNOKLastName", "Walker"), ("#txtNOKPhone", "07700 900456"), ("#txtNOKRel", "Father") })
            Act(checkIn, () => checkIn.Find(id).Change(value));
        // Submitting without the driving answers reports the licence question among the errors.
        Act(checkIn, () => checkIn.Find("a.button.large").Click());
        checkIn.WaitForAssertion(() => Assert.Contains("Please indicate whether you have a race licence or not",
            checkIn.FindAll(".validation-errors li").Select(m => m.TextContent)));

        // Four nullable switches: the first option is picked on the first three, the second option
        // on the fourth.
        for (var n = 0; n < 4; n++)
            Act(checkIn, () => checkIn.FindAll(".switch-nullable")[n].QuerySelectorAll("a")[n == 3 ? 1 : 0].Click());
        // The licence details field is filled alongside the switch answers.
        Act(checkIn, () => checkIn.Find("#raceLiceneInfo").Change("National B"));
        Act(checkIn, () => checkIn.Find("#chkAgree").Change(true));
        Act(checkIn, () => checkIn.Find("a.button.large").Click());

        SeesToast("Checked in successfully");
        // The check-in is stored on the first slot of the SelreDor order's first group.
        Assert.NotNull(Order(SelreDorOrder).Events.Single().Groups[0].Slots[0].MainParticipant.CheckedIn);
    }
}
