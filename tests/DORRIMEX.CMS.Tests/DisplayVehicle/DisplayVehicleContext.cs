using System.Net.Http.Json;
using Bunit;
using DORRIMEX.CMS.Client;
using DORRIMEX.CMS.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.DisplayVehicle;

/// <summary>
/// The program as it starts (App on Program's services and the stand-in), signed in as alice, who
/// runs the Classic Owners Club.
/// </summary>
public abstract class DisplayVehicleContext : ProgramContext, IAsyncLifetime
{
    protected const string EventId = "d1000000-0000-0000-0000-000000000001";
    protected const string ApplyPage = "/display-vehicle/classic-car-weekend/apply";

    public async Task InitializeAsync() =>
        (await Server.PostAsJsonAsync("/api/Account/LogIn", new { email = "alice@example.com", password = "Password123!" })).EnsureSuccessStatusCode();

    Task IAsyncLifetime.DisposeAsync() => Task.CompletedTask;

    /// <summary>Opens the address as the browser would, and waits until the text shows.</summary>
    protected IRenderedComponent<App> Open(string url, string waitFor)
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        var app = Render<App>();
        Shows(app, waitFor);
        return app;
    }

    protected static void Shows(IRenderedComponent<App> app, string text) =>
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup));

    /// <summary>
    /// Clicks the first element of the selector whose text holds the given text, found and clicked
    /// on the renderer (Act); again on the next render when the page does not show it yet.
    /// </summary>
    protected static void Click(IRenderedComponent<App> app, string selector, string text) =>
        app.WaitForAssertion(() => Act(app, () => app.FindAll(selector).First(e => e.TextContent.Contains(text)).Click()));

    /// <summary>Changes the value of the selector's element, as Click clicks.</summary>
    protected static void Set(IRenderedComponent<App> app, string selector, string value) =>
        app.WaitForAssertion(() => Act(app, () => app.Find(selector).Change(value)));

    protected static void Submit(IRenderedComponent<App> app) =>
        app.WaitForAssertion(() => Act(app, () => app.Find("form").Submit()));

    /// <summary>Selects the group in the garage's list of groups.</summary>
    protected static void ChooseGroup(IRenderedComponent<App> app, string group) =>
        app.WaitForAssertion(() => Act(app, () => app.FindAll(".display-package-options .option").First(o => o.TextContent.Contains(group)).QuerySelector("a.button").Click()));

    /// <summary>A vehicle put in the garage through the stand-in, as the vehicle form does.</summary>
    protected async Task<Guid> AddVehicle(string registration, string make, string model)
    {
        var response = await Server.PostAsJsonAsync("/api/DisplayCar/UpdateVehicle", new { registration, make, model });
        return (await response.Content.ReadFromJsonAsync<DORRIMEX.CMS.Common.DTOs.DisplayCar.DisplayVehicleDTO>()).Id.Value;
    }
}
