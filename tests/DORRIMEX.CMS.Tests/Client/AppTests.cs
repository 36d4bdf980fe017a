using Bunit;
using DORRIMEX.CMS.Client;
using DORRIMEX.CMS.Tests.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DORRIMEX.CMS.Tests.Client;

/// <summary>
/// The program's start: App, with the services Program registers and the HttpClient on the CMS
/// server stand-in, loads the catalog's Circuits_2021 layout and the page for the address.
/// </summary>
public class AppTests : BunitContext
{
    public AppTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["HostUrl"] = "http://localhost/", ["Version"] = "test" })
            .Build();
        DORRIMEX.CMS.Client.Program.AddServices(Services, configuration);
        // What the WebAssembly host adds, and the client on the stand-in instead of HostUrl.
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddSingleton<LazyAssemblyLoader>();
        var client = CmsServerHost.Start();
        Services.AddScoped(_ => client);
    }

    [Fact]
    public void HomePageWidgetShowsInsideTheLayout()
    {
        var app = Render<App>();

        app.WaitForAssertion(() => Assert.Contains("open the menu to find your way around", app.Find("main#main").TextContent), TimeSpan.FromSeconds(10));
        Assert.Single(app.FindAll("header#header"));
        Assert.Contains("Northfield Racing", app.Find(".copyright-logo").TextContent);

        // A page without a layout of its own, after one in the blank layout, is back in the catalog's.
        var navigation = Services.GetRequiredService<NavigationManager>();
        app.InvokeAsync(() => navigation.NavigateTo("/blank-layout")).Wait();
        app.WaitForAssertion(() => Assert.Contains("A page in the blank layout", app.Markup), TimeSpan.FromSeconds(10));
        app.InvokeAsync(() => navigation.NavigateTo("/basic-page")).Wait();
        app.WaitForAssertion(() => Assert.Single(app.FindAll("header#header")), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void UnknownPathGivesThe404Page()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/no-such-page");

        var app = Render<App>();

        app.WaitForAssertion(() => Assert.Contains("this page does not exist", app.Find("main#main").TextContent), TimeSpan.FromSeconds(10));
        Assert.Single(app.FindAll("header#header"));
    }
}
