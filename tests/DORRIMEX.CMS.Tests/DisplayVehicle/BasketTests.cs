/*
 * Makes an application through the API, then uses the applications tab to move the approved
 * package into the basket. It accepts the offered extra ticket and follows the checkout link.
 */
using System.Net.Http.Json;
using Bunit;
using DORRIMEX.CMS.Common.DTOs.Basket;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>The applications tab: an approved package into the basket, the special offer, the next step.</summary>
public class BasketTests : DisplayVehicleContext
{
    [Fact]
    public async Task An_approved_package_goes_into_the_basket_with_the_offered_ticket_and_on_to_the_next_step()
    {
        var vehicleId = await AddVehicle("AB12 CDE", "Ford", "Escort");
        (await Server.PostAsJsonAsync("/api/DisplayCar/Apply", new
        {
            groupID = "d4000000-0000-0000-0000-000000000001",
            vehicleApplications = new[] { new { vehicleId, assignedEventProducts = new[] { new { itemId = "d2000000-0000-0000-0000-000000000001" } } } }
        })).EnsureSuccessStatusCode();
        // The tab has opened once the application shows an Add to basket button.
        var app = Open(ApplyPage + "?tab=applications", "Add to basket");

        Click(app, ".vehicle a.button", "Add to basket");
        Shows(app, "20% off an additional passenger ticket");
        Click(app, ".reveal a.button", "Yes add to basket");

        Shows(app, "In Basket");
        var basket = await Server.GetFromJsonAsync<BasketDTO>("/api/Basket/Get");
        // The package at 25 and the offered passenger ticket at 24 sit in one item group, in that
        // order.
        Assert.Equal(new[] { ("Saturday Display", 25m), ("Passenger Admission", 24m) },
            basket.ItemGroups.Single().Items.Select(i => (i.Name, i.UnitPriceIncVat.Value)));
        Click(app, "a.button", "Go to Checkout");
        // Go to Checkout leads to the summary step.
        Assert.EndsWith("/summary", Services.GetRequiredService<NavigationManager>().Uri);
    }
}
