using Blazored.LocalStorage;
using CMS.Client.Services;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using System;
using System.Net.Http;

namespace DORRIMEX.CMS.Client
{
    /// <summary>
    /// Client entry point: registers every service the pages and widgets resolve, then starts the
    /// WebAssembly host.
    /// </summary>
    internal class Program
    {
        static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);

            builder.Services.AddLocalization(options => options.ResourcesPath = "Resources");

            // Every service that takes a plain HttpClient gets this one, rooted at the "HostUrl"
            // setting; a missing setting makes the Uri constructor throw on first resolve.
            builder.Services.AddScoped(sp =>
            {
                HttpClient _client = new HttpClient() { BaseAddress = new Uri(builder.Configuration["HostUrl"]) };
                return _client;
            });

            builder.Services.AddScoped<IMenuService, ClientMenuService>();
            builder.Services.AddScoped<IProductService, ClientProductService>();
            // Client services are registered against the shared interfaces so UI components can
            // call them without knowing they run in the browser.
            builder.Services.AddScoped<IAccountService, DORRIMEX.CMS.Client.Service.ClientAccountService>();
            builder.Services.AddScoped<DORRIMEX.CMS.Client.Services.ClientHttpService>();

            builder.Services.AddScoped<IDisplayCarService, ClientDisplayCarService>();

            builder.Services.AddScoped<IWebsiteService, ClientWebsiteService>();

            builder.Services.AddBlazoredLocalStorage();
            // Registered once as its concrete type and aliased below, so both names resolve to the
            // same scoped instance and a notification raised through one reaches listeners of the
            // other.
            builder.Services.AddScoped<ClientAuthenticationStateProvider>();
            builder.Services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<ClientAuthenticationStateProvider>());

            builder.Services.AddCascadingAuthenticationState();

            await builder.Build().RunAsync();
        }
    }
}
