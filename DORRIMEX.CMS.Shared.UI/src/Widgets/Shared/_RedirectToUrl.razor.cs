/*
 * Shows a loading component while sending the visitor to the widget's Url. The redirect only runs
 * when the code is executing in the browser, so a non-browser run renders the loader alone. A Url
 * starting with "/" goes through Blazor's NavigationManager without a full reload. Any other Url
 * is passed to the page-level JavaScript function window.redirectToUrl.
 */
using System.Runtime.InteropServices;

using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;


namespace DORRIMEX.CMS.Shared.UI.Widgets.Shared;

public class _RedirectToUrl : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    

    [Parameter]
    public RedirectToUrl Widget { get; set; }
    

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<_Loading>(0);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
        {
            // A leading slash marks a path within this app, which in-app navigation can handle.
            if (Widget.Url.StartsWith("/"))
            {
                NavManager.NavigateTo(Widget.Url, false);
            }
            else
            {
                await JsRuntime.InvokeVoidAsync("window.redirectToUrl", Widget.Url);
            }
        }
    }
}
