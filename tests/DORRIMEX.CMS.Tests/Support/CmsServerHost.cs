using CmsServer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Hosting;

namespace DORRIMEX.CMS.Tests.Support;

/// <summary>
/// Starts the CMS server stand-in (stubs/CmsServer) in-process, with its seed, and returns a client
/// for it. Each call is a fresh server; the client carries its own Session-Id header.
/// </summary>
public static class CmsServerHost
{
    public static HttpClient Start()
    {
        var app = CmsServerApp.Create([], b => b.WebHost.UseTestServer());
        app.Start();
        var client = app.GetTestClient();
        client.DefaultRequestHeaders.Add("Session-Id", Guid.NewGuid().ToString());
        return client;
    }
}
