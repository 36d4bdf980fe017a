using System.Net.Http.Json;
using CmsServer;
using CmsServer.Model;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Playwright;

namespace DORRIMEX.CMS.Tests.Support;

/// <summary>
/// The program as a visitor runs it, for the widgets that render only in WebAssembly: the CMS server
/// stand-in on a free port of this machine serving the built client, and Debian's Chromium
/// (/usr/bin/chromium) driven headless by Playwright. One for the tests of the "Browser" collection.
/// </summary>
public sealed class ProgramInBrowser : IAsyncLifetime
{
    private readonly WebApplication _server = CmsServerApp.Create(["--urls", "http://127.0.0.1:0"]);
    private IPlaywright _playwright;
    private IBrowser _browser;

    public string Origin { get; private set; }

    public Store Store => _server.Services.GetRequiredService<Store>();

    public async Task InitializeAsync()
    {
        await _server.StartAsync();
        Origin = _server.Urls.First();
        // The WebAssembly app takes its time to start: the waits of Expect get the bUnit tests' timeout.
        Assertions.SetDefaultExpectTimeout(30_000);
        _playwright = await Playwright.CreateAsync();
        _browser = await _playwright.Chromium.LaunchAsync(new()
        {
            ExecutablePath = "/usr/bin/chromium",
            Args = ["--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync"]
        });
    }

    /// <summary>
    /// A new visitor: a browser context of its own whose Session-Id cookie is the session of the
    /// returned HttpClient, so what the client does at the stand-in (sign in, order) is the visitor's.
    /// </summary>
    public async Task<(IPage Page, HttpClient Session)> Visitor(string userAgent = null)
    {
        var session = Guid.NewGuid().ToString();
        var context = await _browser.NewContextAsync(new() { UserAgent = userAgent });
        await context.AddCookiesAsync([new Cookie { Name = "Session-Id", Value = session, Url = Origin }]);
        var client = new HttpClient { BaseAddress = new Uri(Origin) };
        client.DefaultRequestHeaders.Add("Session-Id", session);
        return (await context.NewPageAsync(), client);
    }

    /// <summary>A visitor signed in as a seed customer.</summary>
    public async Task<(IPage Page, HttpClient Session)> SignedIn(string email = "alice@example.com", string userAgent = null)
    {
        var visitor = await Visitor(userAgent);
        (await visitor.Session.PostAsJsonAsync("/api/Account/LogIn", new { email, password = "Password123!", keepLoggedIn = false })).EnsureSuccessStatusCode();
        return visitor;
    }

    public async Task DisposeAsync()
    {
        await _browser.DisposeAsync();
        _playwright.Dispose();
        await _server.DisposeAsync();
    }
}

[CollectionDefinition("Browser")]
public class ProgramInBrowserCollection : ICollectionFixture<ProgramInBrowser>;
