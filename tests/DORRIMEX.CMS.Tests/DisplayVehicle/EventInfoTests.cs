using Bunit;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>The event's page: its packages priced by the server and the three ways to apply.</summary>
public class EventInfoTests : DisplayVehicleContext
{
    [Fact]
    public void Packages_show_the_server_prices_and_the_apply_buttons_lead_to_the_apply_page()
    {
        var app = Open("/display-vehicle/classic-car-weekend", "£40.00");

        Assert.Contains("Saturday Display", app.Markup);
        Assert.Contains("£25.00", app.Markup);
        Assert.Equal(new[] { ApplyPage, ApplyPage + "?group=1", ApplyPage + "?tab=clubadmin" },
            app.FindAll(".entry-buttons a.button").Select(a => a.GetAttribute("href")));
    }
}
