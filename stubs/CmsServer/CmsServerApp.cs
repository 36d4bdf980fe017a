// Stand-in for the CMS server, which is not in the tree: builds the app that serves the client
// and answers its /api calls. Program uses it; tests use it with TestHost (UseTestServer).
using System.Text.RegularExpressions;
using CmsServer.Endpoints;
using CmsServer.Model;
using Microsoft.Extensions.FileProviders;

namespace CmsServer;

public static partial class CmsServerApp
{
    // The other areas map their endpoints in their own partial files (Endpoints/<Area>Endpoints.cs).
    static partial void MapDisplayCar(WebApplication app);
    static partial void MapTrackEntry(WebApplication app);

    /// <summary>
    /// Builds the server. configure runs on the builder before Build (tests add UseTestServer
    /// there). The seed is read from the "SeedFolder" setting, else from beside the assembly.
    /// </summary>
    public static WebApplication Create(string[] args, Action<WebApplicationBuilder> configure = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(CmsServerApp).Assembly.GetName().Name
        });
        // The client's files come through the static web assets of the referenced client project,
        // in every environment, not only Development.
        builder.WebHost.UseStaticWebAssets();
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
        builder.Services.AddSingleton(_ => Store.Load(builder.Configuration["SeedFolder"] ?? AppContext.BaseDirectory));
        configure?.Invoke(builder);

        var app = builder.Build();
        app.Use(ClientFiles);
        app.UseRouting();
        app.UseCors();

        AccountEndpoints.Map(app);
        AddressEndpoints.Map(app);
        AddressLookupEndpoints.Map(app);
        BasketEndpoints.Map(app);
        AllocatedAreasEndpoints.Map(app);
        ProductEndpoints.Map(app);
        CheckoutEndpoints.Map(app);
        PaymentEndpoints.Map(app);
        SafEndpoints.Map(app);
        EDocumentEndpoints.Map(app);
        QuestionnaireEndpoints.Map(app);
        MapDisplayCar(app);
        MapTrackEntry(app);

        if (File.Exists(Path.Combine(AppContext.BaseDirectory, app.Environment.ApplicationName + ".staticwebassets.endpoints.json")))
            app.MapStaticAssets();
        return app;
    }

    private static readonly Regex EmbeddedHost = new(@"^/(catalogs|pages)/https?:/+[^/]+", RegexOptions.IgnoreCase);

    /// <summary>
    /// Before routing: /appsettings.json with the client's "http://localhost:5000" replaced by this
    /// request's origin; /catalogs/{host} and /pages/{host}{path}[.lang] from the client's demo
    /// files; page paths rewritten to index.html; a doubled leading slash (HostUrl + "/api/...")
    /// made single.
    /// </summary>
    private static async Task ClientFiles(HttpContext ctx, Func<Task> next)
    {
        var path = ctx.Request.Path.Value ?? "/";
        if (path.StartsWith("//")) ctx.Request.Path = path = "/" + path.TrimStart('/');
        var files = ctx.RequestServices.GetRequiredService<IWebHostEnvironment>().WebRootFileProvider;
        if (HttpMethods.IsGet(ctx.Request.Method) || HttpMethods.IsHead(ctx.Request.Method))
        {
            if (path.Equals("/appsettings.json", StringComparison.OrdinalIgnoreCase))
            {
                var text = await ReadFile(files, "appsettings.json");
                if (text == null) { ctx.Response.StatusCode = 404; return; }
                ctx.Response.Headers.CacheControl = "no-cache";
                await Results.Text(text.Replace("http://localhost:5000", $"{ctx.Request.Scheme}://{ctx.Request.Host}"), "application/json").ExecuteAsync(ctx);
                return;
            }
            var m = EmbeddedHost.Match(path);
            if (m.Success)
            {
                var rest = path[m.Length..].TrimEnd('/');
                var file = m.Groups[1].Value.ToLowerInvariant() == "catalogs" ? "demo/catalogs/catalog.json" : $"demo/pages{(rest.Length == 0 ? "/index" : rest)}.json";
                var text = await ReadFile(files, file);
                if (text == null) { ctx.Response.StatusCode = 404; return; }
                await Results.Text(text, "application/json").ExecuteAsync(ctx);
                return;
            }
            var last = path[(path.LastIndexOf('/') + 1)..];
            if (!last.Contains('.') && !Regex.IsMatch(path, "^/(api|demo|catalogs|pages|_framework|_content|Capture|cardprovider)(/|$)", RegexOptions.IgnoreCase))
                ctx.Request.Path = "/index.html";
        }
        await next();
    }

    private static async Task<string> ReadFile(IFileProvider files, string path)
    {
        var info = files.GetFileInfo(path);
        if (!info.Exists || info.IsDirectory) return null;
        using var reader = new StreamReader(info.CreateReadStream());
        return await reader.ReadToEndAsync();
    }
}
