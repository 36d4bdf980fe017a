/*
 * Lets the visitor switch the site language when the current catalog offers more than one. A flag
 * link toggles a list of language flags, and while the list is open a click-catcher div is added
 * that closes it. Choosing a language stores it on the website service, saves it to browser local
 * storage when running in the browser, and reloads the page.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace DORRIMEX.CMS.Shared.UI.Components.Helpers;

public class _LanguageSelector : ComponentBase
{
    [Inject] private IServiceProvider ServiceProvider { get; set; }
    [Inject] private IStringLocalizerFactory Factory { get; set; }
    [Inject] private IWebsiteService WebsiteService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }

    private bool _showLangSelector;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Any null along the chain makes the comparison false, so nothing renders without a
        // catalog, and a single language hides the selector too.
        if (!(WebsiteService?.WebPage?.Catalog?.Languages?.Count > 1)) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "lang-selector-container");

        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            _showLangSelector = !_showLangSelector;
        }));
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "src", "https://images.example/images/flags/" + WebsiteService.CurrentIsoLanguage + ".png");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n        ");

        builder.OpenElement(7, "div");
        // The list is always rendered and only the "show" class reveals it, so toggling does not
        // rebuild the items.
        builder.AddAttribute(8, "class", "lang-selector " + (_showLangSelector ? "show" : ""));
        builder.OpenElement(9, "ul");
        foreach (var lang in WebsiteService.WebPage.Catalog.Languages)
        {
            builder.OpenElement(10, "li");
            builder.OpenElement(11, "a");
            // Each iteration captures its own lang, so every link passes the language it shows.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(lang)));
            builder.OpenElement(13, "img");
            builder.AddAttribute(14, "src", "https://images.example/images/flags/" + lang + ".png");
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n                            ");
            builder.OpenElement(16, "span");
            builder.AddContent(17, lang);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        if (_showLangSelector)
        {
            builder.OpenElement(18, "div");
            // Present only while the list is open; clicking it closes the list.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _showLangSelector = false;
            }));
            builder.AddAttribute(20, "class", "outside-click-detector");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private async Task OnClick(string lang)
    {
        WebsiteService.CurrentIsoLanguage = lang;
        _showLangSelector = false;

        // The local storage service is resolved here rather than injected, and only when running
        // in a browser, so it is requested only on that platform.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser"))) await ServiceProvider.GetRequiredService<ILocalStorageService>().SetItemAsStringAsync("currentIsoLanguage", lang);
        // The full reload discards the current render state, so every component is built again
        // from scratch.
        await JsRuntime.InvokeVoidAsync("location.reload");
    }
}
