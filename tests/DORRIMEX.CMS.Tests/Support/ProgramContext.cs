using System.Net.Http.Json;
using Bunit;
using CmsServer;
using CmsServer.Model;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components.WebAssembly.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Tests.Support;

/// <summary>
/// A bUnit context set up as the program runs a page: the services Program registers, English
/// texts loaded as App loads them, JS interop loose, and the HttpClient on the CMS server stand-in
/// hosted in-process. The Session-Id cookie the client reads is the session of that HttpClient.
/// </summary>
public abstract class ProgramContext : BunitContext
{
    // Once for every test on it: a setting in one class reached the others only after that class had started.
    static ProgramContext() => DefaultWaitTimeout = TimeSpan.FromSeconds(30);

    private readonly WebApplication _server = CmsServerApp.Create([], b => b.WebHost.UseTestServer());

    /// <summary>The client on the stand-in, with this test's session.</summary>
    protected HttpClient Server { get; }

    /// <summary>The stand-in's model, for what only its console shows (the reset link).</summary>
    protected Store Store => _server.Services.GetRequiredService<Store>();

    protected ProgramContext()
    {
        _server.Start();
        Server = _server.GetTestClient();
        Server.DefaultRequestHeaders.Add("Session-Id", Guid.NewGuid().ToString());
        JSInterop.Mode = JSRuntimeMode.Loose;
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["HostUrl"] = "http://localhost/", ["Version"] = "test" })
            .Build();
        // bUnit's placeholders would stand in for the authorization services Program registers.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        DORRIMEX.CMS.Client.Program.AddServices(Services, configuration);
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddSingleton<LazyAssemblyLoader>();
        Services.AddScoped(_ => Server);
        JSInterop.Setup<string>("eval", "document.cookie").SetResult("Session-Id=" + Server.DefaultRequestHeaders.GetValues("Session-Id").Single());

        Website.CurrentIsoLanguage = "en";
        Website.WebPage = new WebPage { Catalog = new Catalog(), Page = new CatalogPage { Widgets = [] } };
        Services.GetRequiredService<IStringLocalizerFactory>().Create("", "");
    }

    protected IWebsiteService Website => Services.GetRequiredService<IWebsiteService>();

    /// <summary>
    /// Finds and acts in one go on the renderer, after what it is still doing (the rest of a load or
    /// a handler) and before a later render can come between: the element is the one on screen and
    /// the act's own render has been made when this returns.
    /// </summary>
    protected static void Act<T>(IRenderedComponent<T> c, Action action) where T : IComponent => c.InvokeAsync(action).Wait();

    /// <summary>Waits until the toast shows the text.</summary>
    protected static void SeesToast(IRenderedComponent<DORRIMEX.Blazor.Shared.UI.Components._Toast> toast, string text) =>
        toast.WaitForAssertion(() => Assert.Equal(text, toast.Find(".toast p").TextContent));

    /// <summary>Signs the session in at the stand-in, as an earlier visit would have.</summary>
    protected void SignIn(string email = "alice@example.com", string password = "Password123!") =>
        Server.PostAsJsonAsync("/api/Account/LogIn", new { email, password, keepLoggedIn = false }).Result.EnsureSuccessStatusCode();
}
