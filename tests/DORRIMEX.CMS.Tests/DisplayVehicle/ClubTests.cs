/*
 * Works through the club screens of the started program as the signed-in club admin. It covers the
 * admin tab with its code, members and shareable link, and a second club applied to the event. It
 * also covers the club edit form under My applications and the registration form's checks. Clubs
 * are created or read back through the API around the page actions. The clipboard call is answered
 * by a JS interop setup, so the copied text can be read from its invocation.
 */
using System.Net.Http.Json;
using System.Web;
using Bunit;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>
/// Clubs: the event's club admin tab, My applications' groups and the club registration page.
/// </summary>
public class ClubTests : DisplayVehicleContext
{
    [Fact]
    public async Task The_club_admin_sees_the_code_and_members_copies_the_link_and_applies_another_club()
    {
        (await Server.PostAsJsonAsync("/api/DisplayCar/Club", new { name = "Roadster Register", description = "Open-top cars" })).EnsureSuccessStatusCode();
        // Any clipboard call returns the success text, and its single invocation holds the link
        // that was copied.
        var copy = JSInterop.Setup<string>("clipboardCopy.copyText", _ => true).SetResult("Copied to clipboard");
        var app = Open(ApplyPage + "?tab=clubadmin&clubid=d5000000-0000-0000-0000-000000000001", "Bob Stone");

        // Adding a club comes back to this address, its query and all.
        var registration = app.FindAll("a").First(a => a.TextContent == "Add new Club").GetAttribute("href");
        // The event parameter of the Add new Club link is the full current address, query
        // included.
        Assert.Equal(Services.GetRequiredService<NavigationManager>().Uri, HttpUtility.ParseQueryString(registration.Split('?', 2)[1]).Get("event"));
        Assert.Contains(app.FindAll(".application .v-align-text"), e => e.TextContent.Trim() == "1234");
        Click(app, "input[value=Copy]", "");
        Shows(app, "Copied to clipboard");
        // The copied link is the apply page opened on the club's group.
        Assert.EndsWith(ApplyPage + "?group=d4000000-0000-0000-0000-000000000003", (string)copy.Invocations.Single().Arguments[0]);

        Click(app, "a", "Change Club");
        // The club registered through the API at the start of the test is the one chosen for the
        // event.
        Click(app, "a", "Roadster Register");
        Set(app, "input[type=number]", "5");
        Click(app, "a.button", "Submit");
        Shows(app, "Club request submitted successfully");
        var clubs = await Server.GetFromJsonAsync<List<ClubDTO>>("/api/DisplayCar/AdministeredClubs/" + EventId);
        // The new club's group entry waits for approval.
        Assert.Equal(eEntryStatus.AwaitingApproval, clubs.Single(c => c.Name == "Roadster Register").GroupEntry.Status);
    }

    [Fact]
    public async Task My_applications_shows_the_garage_and_calendar_and_updates_a_club()
    {
        await AddVehicle("AB12 CDE", "Ford", "Escort");
        var app = Open("/my-display-applications", "AB12 CDE");

        Click(app, ".tab-bar a", "All Events");
        Shows(app, "July 2027");
        Assert.Contains("Classic Car Weekend", app.Markup);
        Click(app, ".tab-bar a", "Club Admin");
        Click(app, "a", "Classic Owners Club");
        Click(app, "a", "Edit Club Details");
        Set(app, "#txtWebsite", "https://classic-owners-club.example");
        Submit(app);

        // The save has finished once Saving... leaves the markup.
        app.WaitForAssertion(() => Assert.DoesNotContain("Saving...", app.Markup));
        // With Guid.Empty as the event, the call still returns this user's one club, which now
        // carries the new website.
        var club = (await Server.GetFromJsonAsync<List<ClubDTO>>("/api/DisplayCar/AdministeredClubs/" + Guid.Empty)).Single();
        Assert.Equal("https://classic-owners-club.example", club.Website);
    }

    [Fact]
    public void A_club_is_registered_and_each_mistake_is_reported()
    {
        var app = Open("/club-registration", "Register your club");

        Submit(app);
        Shows(app, "You must enter your clubs name");
        Assert.Contains("You must enter a breif description abour your club", app.Markup);
        Set(app, "#txtClubName", "classic owners club");
        Set(app, "#txtClubDescription", "Another one");
        Submit(app);
        // The name check ignores case: the lower-case name matches the club already registered.
        Shows(app, "A club called classic owners club is already registered");

        Set(app, "#txtClubName", "Roadster Register");
        Submit(app);
        Shows(app, "Roadster Register has been registered.");
    }
}
