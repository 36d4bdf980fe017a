/*
 * Drives the apply page through the started program, signed in as the context's user. A vehicle is
 * added through the API, a group chosen, a day package picked, the questions answered and the
 * application submitted. The API is then read back to check the stored entry. Each step waits for
 * markup through the context's helpers, so the calls follow the page's order of screens.
 */
using System.Net.Http.Json;
using Bunit;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>
/// The garage of the apply page: a group chosen from the list or opened by a club's code, a day
/// picked for a vehicle with the event's questions answered, the application submitted.
/// </summary>
public class ApplyTests : DisplayVehicleContext
{
    [Fact]
    public async Task A_vehicle_applies_through_a_group_with_its_answers_and_is_approved_by_the_groups_rule()
    {
        await AddVehicle("AB12 CDE", "Ford", "Escort");
        // Open waits for the group name, which shows the garage's group list has loaded.
        var app = Open(ApplyPage, "Individual Display");

        ChooseGroup(app, "Individual Display");
        Shows(app, "You are applying to display with Individual Display");
        Click(app, ".package-selections a.button", "Saturday Display");
        Shows(app, "Is your vehicle road legal and insured?");
        Click(app, ".switch-nullable a", "Yes");
        Set(app, ".display-car-questions input", "Original 1976 rally car");
        Click(app, "a.button", "Save Answers");
        Shows(app, "Submit for Approval");
        Click(app, "a.button", "Submit for Approval");

        // This group approves without review, so the stored entry is Approved. Its answers keep
        // the order they were given in, the switch first and then the text.
        Shows(app, "Your application has been approved");
        var entry = (await Server.GetFromJsonAsync<List<DisplayVehicleDTO>>("/api/DisplayCar/GetVehicles/" + EventId)).Single().AssignedEventProducts.Single();
        Assert.Equal(eEntryStatus.Approved, entry.Status);
        Assert.Equal(new[] { "Yes", "Original 1976 rally car" }, entry.Answers.Select(a => a.Text));
    }

    [Fact]
    public async Task A_group_that_needs_approval_takes_the_application_as_submitted_and_not_approved()
    {
        await AddVehicle("MGB 72", "MG", "MGB");
        var app = Open(ApplyPage, "Concours d'Elegance");

        ChooseGroup(app, "Concours d'Elegance");
        Click(app, ".package-selections a.button", "Saturday Display");
        Click(app, ".switch-nullable a", "Yes");
        Set(app, ".display-car-questions input", "Concours winner 2019");
        Click(app, "a.button", "Save Answers");
        Click(app, "a.button", "Submit for Approval");

        // This group needs review, so the same steps leave the entry awaiting approval.
        Shows(app, "Your application has been submitted for Classic Car Weekend.");
        var entry = (await Server.GetFromJsonAsync<List<DisplayVehicleDTO>>("/api/DisplayCar/GetVehicles/" + EventId)).Single().AssignedEventProducts.Single();
        Assert.Equal(eEntryStatus.AwaitingApproval, entry.Status);
    }

    [Fact]
    public void An_unknown_club_code_is_reported_and_the_clubs_code_opens_its_group()
    {
        // ?group=1 opens the club code prompt instead of the group list.
        var app = Open(ApplyPage + "?group=1", "Please enter your Club");

        Set(app, "#clubCode", "9999");
        Click(app, "a.button", "Submit");
        Shows(app, "Unfortunately we could not find your club with this code for this event.");

        // 1234 is the code of the club the signed-in user runs, and that club's group then opens.
        Set(app, "#clubCode", "1234");
        Click(app, "a.button", "Submit");
        Shows(app, "You are applying to display with Classic Owners Club");
    }

    /// <summary>
    /// An unrecognised tab value falls back to the garage, seen by its group list.
    /// </summary>
    [Fact]
    public void An_unknown_tab_in_the_address_opens_the_garage() => Open(ApplyPage + "?tab=history", "Individual Display");
}
