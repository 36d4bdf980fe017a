/*
 * Shows a grid of photo thumbnails that open in a lightbox driven by a JavaScript module.
 * OnInitialized builds the lightbox entries once, from the photos that have a Url. After the first
 * render, the module is imported and initialised with those entries. Clicking a thumbnail asks the
 * module to open the matching entry by its position.
 */
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Shared;

public class _PhotoGallery : ComponentBase
{
    [Inject] private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public PhotoGallery Widget { get; set; }

    /// <summary>
    /// Set before the import is awaited, so a render that finishes while the import is still
    /// pending does not start a second import.
    /// </summary>
    private bool _jsInitilazed;
    private IJSObjectReference _jsModule;

    /// <summary>
    /// Built in OnInitialized and passed to the module's init. Each entry's single tag is its
    /// position among the photos that have a Url.
    /// </summary>
    private List<VMLightBoxElement> _lightBox;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Widget == null)
            return;

        if (Widget.ShowHeader)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "widget-header");
            builder.OpenElement(2, "h2");
            builder.AddContent(3, (MarkupString)Widget.Title);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "gallery-image-container " + Widget.Class);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "photo-gallery");

        // A photo without a ThumbnailUrl gets no tile. The lightbox list, by contrast, filters on
        // Url, so the two lists can differ in length.
        foreach (var photo in Widget.Photos)
        {
            if (string.IsNullOrEmpty(photo.ThumbnailUrl))
                continue;

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "photo");
            builder.OpenElement(10, "a");
            builder.AddAttribute(11, "class", "view-in-light-box");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(photo)));

            builder.OpenElement(13, "img");
            builder.AddAttribute(14, "src", photo.ThumbnailUrl);
            // Every thumbnail gets the same fixed 636 by 424 size attributes.
            builder.AddAttribute(15, "width", "636");
            builder.AddAttribute(16, "height", "424");
            builder.CloseElement();

            builder.AddMarkupContent(17, " ");
            builder.AddMarkupContent(18, "<div class=\"overlay\"><i class=\"fas fa-camera-retro\"></i></div>");

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        if (Widget == null)
            return;

        // Switched off before the lightbox list is built. It is only set when a widget is present.
        Widget.ShouldRender = false;

        _lightBox = new List<VMLightBoxElement>();
        var index = 0;
        foreach (var photo in Widget.Photos)
        {
            if (string.IsNullOrEmpty(photo.Url))
                continue;

            var lb = new VMLightBoxElement
            {
                title = photo.Title,
                href = photo.Url,
                type = "image",
                tags =  new List<string>()
            };
            lb.tags.Add(index.ToString());
            _lightBox.Add(lb);
            index++;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!_jsInitilazed)
        {
            _jsInitilazed = true;
            _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/DORRIMEX.CMS.Shared.UI/Widgets/Shared/_PhotoGallery.razor.js");
            await _jsModule.InvokeVoidAsync("init", _lightBox);
        }
    }

    private async Task OnClick(PhotoGallery.PhotoDTO photo)
    {
        var index = Widget.Photos.Where(p => !string.IsNullOrEmpty(p.Url)).ToList().IndexOf(photo);
        // Uses the module imported after the first render. The index is the photo's position
        // among the photos that have a Url, matching the lightbox entries.
        await _jsModule.InvokeVoidAsync("open", index);
    }

    public class VMLightBoxElement
    {
        public string href { get; set; }
        public string type { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public List<string> tags { get; set; }
    }
}
