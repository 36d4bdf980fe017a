/*
 * Boots the site client and then keeps the shown page in step with navigation. At start it
 * restores the saved language, fetches the site catalog for the current host, loads the catalog's
 * extra module assemblies and resolves the catalog layout type. LoadPage runs at start and on each
 * navigation without a fragment. It fetches the page for the path, falling back to wildcard routes
 * and then the 404 page, and writes the result into the shared WebsiteService.WebPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Catalog;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.WebAssembly.Services;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace DORRIMEX.CMS.Client;

public partial class App
{
    /// <summary>
    /// Set on the first after-render pass, so navigation interception is enabled only once.
    /// </summary>
    private bool _navigationInterceptionEnabled;
    /// <summary>
    /// Layout for the current page: the page's own layout type, otherwise catalogLayout.
    /// </summary>
    private Type? defaultLayout;
    /// <summary>
    /// Resolved once from the catalog template and kept as the fallback for pages that name no
    /// layout.
    /// </summary>
    private Type? catalogLayout;
    /// <summary>
    /// Absolute path of the last loaded page. Because only the path is compared, a change to the
    /// query alone does not refetch.
    /// </summary>
    private string currentUri = "";

#region MetaFields
        
    [Inject] private IStringLocalizer<App> L { get; set; } = default!;
    [Inject] private ILocalStorageService localStorage { get; set; } = default!;
    [Inject] private IStringLocalizerFactory Factory { get; set; } = default!;
    [Inject] private INavigationInterception NavInterception { get; set; } = default!;
    [Inject] private IAccountService AccountService { get; set; } = default!;
    [Inject] private IWebsiteService WebsiteService { get; set; } = default!;
    [Inject] private ICatalogService CatalogService { get; set; } = default!;
    [Inject] private HttpClient httpClient { get; set; } = default!;
    [Inject] private ILogger<App> logger { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;
    [Inject] private IJSRuntime JsRunTime { get; set; } = default!;
    [Inject] private LazyAssemblyLoader AssemblyLoader { get; set; } = default!;
    #endregion

    protected override async Task OnInitializedAsync()
    {
        // The language saved in browser local storage overrides the service's value here; it is
        // checked against the catalog's languages further down.
        var lang = await localStorage.GetItemAsStringAsync("currentIsoLanguage");
        if (lang != WebsiteService.CurrentIsoLanguage)
        {
            WebsiteService.CurrentIsoLanguage = lang;
            Factory.Create("", "");
        }

        var uri = new Uri(NavManager.Uri);
        // Only scheme, host and port are kept, so the catalog is chosen per site regardless of
        // path.
        var authority = uri.GetLeftPart(UriPartial.Authority); 

        var catalog = await CatalogService.GetCatalog(authority);
        WebsiteService.WebPage = new WebPage() { Catalog = catalog };

        // When the catalog names no extra modules, a fixed list of four module assemblies is used.
        if (catalog.AdditionalModules == null)
        {
            catalog.AdditionalModules = new List<string>();
            catalog.AdditionalModules.Add("DORRIMEX.CMS.Module.Shop.wasm");
            catalog.AdditionalModules.Add("DORRIMEX.CMS.Module.DisplayVehicle.wasm");
            catalog.AdditionalModules.Add("DORRIMEX.CMS.Module.TrackEntry.wasm");
            catalog.AdditionalModules.Add("DORRIMEX.CMS.Module.MediaPlayer.wasm");
        }
            

        // The modules are loaded before any layout or page type is looked up by name below.
        if (catalog.AdditionalModules?.Count > 0)
        {
            await AssemblyLoader.LoadAssembliesAsync(catalog.AdditionalModules);
        }


        // A language the catalog does not offer is replaced by "en" when listed, otherwise by the
        // catalog's first language.
        if (catalog.Languages.Contains(WebsiteService.CurrentIsoLanguage) == false)
        {
            WebsiteService.CurrentIsoLanguage = catalog.Languages.FirstOrDefault(a => a == "en");
            if (string.IsNullOrEmpty(WebsiteService.CurrentIsoLanguage))
            {
                WebsiteService.CurrentIsoLanguage = catalog.Languages.First();
            }
        }

        var additionalName = "";

        var template = WebsiteService?.WebPage?.Catalog?.Template;

        // Type.GetType needs the assembly name for types outside this assembly. For example,
        // "DORRIMEX.CMS.Shared.UI.Layouts.X" becomes "DORRIMEX.CMS.Shared.UI.Layouts.X,
        // DORRIMEX.CMS.Shared.UI", while a name already carrying that suffix is kept.
        if (template.StartsWith("DORRIMEX.CMS.Shared.UI") && template.EndsWith(", DORRIMEX.CMS.Shared.UI") == false)
        {
            additionalName = ", DORRIMEX.CMS.Shared.UI";
        }
        else if (template.StartsWith("DORRIMEX.CMS.Module.Shop"))
        {
            additionalName = ", DORRIMEX.CMS.Module.Shop";
        }
            
        catalogLayout = defaultLayout = Type.GetType(template + additionalName);
        if (defaultLayout == null)
        {
            Console.WriteLine("Failed to find layout: "+ template + additionalName);
        }
        else
        {
            Console.WriteLine("Found Layout: "+ template + additionalName);
        }
            
        // Replaces any catalog wildcard routes with the single "/calendar" route used by
        // LoadPage's not-found fallback.
        catalog.WildCardRoutes = new List<string>();
        catalog.WildCardRoutes.Add("/calendar");
            

        await LoadPage(NavManager.Uri);

        NavManager.LocationChanged += LocationChanged;
    }

    protected void LocationChanged(object sender, LocationChangedEventArgs e)
    {
        // Work is marshalled through InvokeAsync so StateHasChanged runs on the renderer's
        // context; the task is not awaited.
        _ = InvokeAsync(async () =>
        {
            var uri = new Uri(e.Location, UriKind.Absolute);
            var fragment = uri.Fragment;
            // A fragment only scrolls. For example, "#intro:~:text=abc" yields "intro"; a ":~:" at
            // index 0 is not cut, because the check needs an index above zero.
            if (fragment.StartsWith('#'))
            {
                var section = fragment.Substring(1);
                var directiveIndex = section.IndexOf(":~:", StringComparison.Ordinal);
                if (directiveIndex > 0)
                {
                    section = section.Substring(0, directiveIndex);
                }

                if (string.IsNullOrEmpty(section) == false)
                {
                    await JsRunTime.InvokeVoidAsync("ScrollElementIntoView", section);
                }
            }
            else
            {
                await LoadPage(e.Location);
                StateHasChanged();
            }
        });
    }

    private async Task LoadPage(string location)
    {
        // The session is refreshed on every call, even when the path has not changed.
        await AccountService.GetSession("");
        var uri = new Uri(location);
        var domain = uri.GetLeftPart(UriPartial.Authority);
        var url = uri.AbsolutePath;

        if (url == currentUri)
        {
            return;
        }

        var pageLoad = await CatalogService.GetPage(domain, url);
        // On not-found, each wildcard route found anywhere in the location is tried in order: a
        // location ending "/calendar/week" requests "/calendar". The first OK stops the loop, and
        // if none succeeds the site's 404 page is fetched.
        if (pageLoad.Response == HttpStatusCode.NotFound)
        {
            foreach (var route in WebsiteService?.WebPage.Catalog.WildCardRoutes)
            {
                if (location.Contains(route))
                {
                    pageLoad = await CatalogService.GetPage(domain, route);
                    if (pageLoad.Response == HttpStatusCode.OK)
                    {
                        break;
                    }
                }
            }

            if (pageLoad.Response != HttpStatusCode.OK)
            {
                pageLoad = await CatalogService.Get404Page(domain);
            }
        }


        // Written into the shared WebPage that _Index reads to choose the page component.
        WebsiteService.WebPage.Page = pageLoad?.Page;
        
        WebsiteService.WebPage.FullUrl = location;
        WebsiteService.WebPage.Domain = domain;
        WebsiteService.WebPage.Url = url;
        // A page-level layout applies to this page only; the next page without one returns to
        // catalogLayout.
        if (string.IsNullOrEmpty(WebsiteService?.WebPage?.Page?.Layout) == false)
        {
            defaultLayout = Type.GetType(WebsiteService?.WebPage?.Page?.Layout);
        }
        else
        {
            defaultLayout = catalogLayout;
        }

        // A page without its own layout shows in the catalog's layout; the catalog template is
        // tried in Shared.UI only when no layout was found.
        if (defaultLayout == null)
        {
            defaultLayout = Assembly.GetAssembly(typeof(Circuits_2021)).GetType(WebsiteService?.WebPage?.Catalog?.Template);
        }
        currentUri = url;
    }

    /// <summary>
    /// The flag makes interception start once; every later pass returns a completed task.
    /// </summary>
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        base.OnAfterRenderAsync(firstRender);

        if (!_navigationInterceptionEnabled)
        {
            _navigationInterceptionEnabled = true;
            return NavInterception.EnableNavigationInterceptionAsync();
        }

        return Task.CompletedTask;
    }

}
