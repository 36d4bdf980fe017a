using System.Net;
using System.Net.Http.Json;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Tests.Support;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>
/// The rules the display-vehicle jobs rest on: an entry's status, an application's approval by its
/// group, and which group a club code opens.
/// </summary>
public class DisplayVehicleRulesTests
{
    private const string Event = "d1000000-0000-0000-0000-000000000001";
    private const string Saturday = "d2000000-0000-0000-0000-000000000001";

    [Fact]
    public void Entry_status_comes_from_order_then_rejection_then_approval()
    {
        var approved = new DateTime(2026, 5, 1);
        Assert.Equal(eEntryStatus.Completed, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, (int)eOrderStatus.Complete));
        Assert.Equal(eEntryStatus.Rejected, DisplayCarHelpers.GetEntryStatus(approved, "Full", null, null));
        Assert.Equal(eEntryStatus.Approved, DisplayCarHelpers.GetEntryStatus(approved, "", null, null));
        Assert.Equal(eEntryStatus.AwaitingApproval, DisplayCarHelpers.GetEntryStatus(null, null, DateTime.UtcNow, 0));
    }

    [Fact]
    public async Task An_application_is_approved_or_awaits_approval_by_its_groups_rule_and_a_package_is_applied_for_once()
    {
        var server = await CmsServerHost.LoggedIn();
        var first = await Vehicle(server, "AB12 CDE");
        var second = await Vehicle(server, "MGB 72");

        var individual = await Apply(server, "d4000000-0000-0000-0000-000000000001", first);
        var concours = await Apply(server, "d4000000-0000-0000-0000-000000000002", second);
        var again = await Apply(server, "d4000000-0000-0000-0000-000000000002", first);

        Assert.Null(individual.Error);
        Assert.False(individual.RequiresApproval);
        Assert.True(concours.RequiresApproval);
        Assert.Equal("AB12 CDE has already applied for Saturday Display", again.Error);
        var vehicles = await server.GetFromJsonAsync<List<DisplayVehicleDTO>>("/api/DisplayCar/GetVehicles/" + Event);
        Assert.Equal(new[] { eEntryStatus.Approved, eEntryStatus.AwaitingApproval },
            vehicles.Select(v => v.AssignedEventProducts.Single().Status));
    }

    [Fact]
    public async Task A_club_code_opens_the_clubs_group_only_at_its_event_and_once_approved()
    {
        var server = await CmsServerHost.LoggedIn();
        (await server.PostAsJsonAsync("/api/DisplayCar/Club", new { name = "Roadster Register", description = "Open-top cars" })).EnsureSuccessStatusCode();
        var club = (await server.GetFromJsonAsync<List<ClubDTO>>("/api/DisplayCar/AdministeredClubs/" + Event)).Single(c => c.Name == "Roadster Register");
        club.EventGroups[0].Days[0].Allocation = 4;
        (await server.PutAsJsonAsync($"/api/DisplayCar/{Event}/ClubApply", club)).EnsureSuccessStatusCode();
        var pending = (await server.GetFromJsonAsync<List<ClubDTO>>("/api/DisplayCar/AdministeredClubs/" + Event)).Single(c => c.Name == "Roadster Register");

        var group = await server.GetFromJsonAsync<GroupDTO>($"/api/DisplayCar/{Event}/GetGroupFromCode?Code=1234");
        Assert.Equal("Classic Owners Club", group.Name);
        Assert.Equal(10m, group.DiscountPercent);
        Assert.Equal(HttpStatusCode.NotFound, (await server.GetAsync($"/api/DisplayCar/{Guid.NewGuid()}/GetGroupFromCode?Code=1234")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await server.GetAsync($"/api/DisplayCar/{Event}/GetGroupFromCode?Code={pending.GroupEntry.ClubCode}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await server.GetAsync($"/api/DisplayCar/{Event}/GetGroupFromCode?Code=9999")).StatusCode);
    }

    private static async Task<Guid> Vehicle(HttpClient server, string registration)
    {
        var response = await server.PostAsJsonAsync("/api/DisplayCar/UpdateVehicle", new { registration, make = "Ford", model = "Escort" });
        return (await response.Content.ReadFromJsonAsync<DisplayVehicleDTO>()).Id.Value;
    }

    private static async Task<ApplicationDTO> Apply(HttpClient server, string groupId, Guid vehicleId)
    {
        var response = await server.PostAsJsonAsync("/api/DisplayCar/Apply", new
        {
            groupID = groupId,
            vehicleApplications = new[] { new { vehicleId, assignedEventProducts = new[] { new { itemId = Saturday } } } }
        });
        return await response.Content.ReadFromJsonAsync<ApplicationDTO>();
    }
}
