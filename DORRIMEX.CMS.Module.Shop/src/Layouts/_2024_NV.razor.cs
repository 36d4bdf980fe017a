/*
 * Frames shop pages with a header bar, a basket side-menu outlet, the routed body, a footer and
 * page-wide toast, modal and light-box slots. The basket is read once at initialisation and kept
 * current through the basket service's update event; its loading flag and total shape a checkout
 * button that is placed into a named section. Once rendered, the layout hands a script a handle to
 * itself, so a watcher on a sentinel at the top of main can flip the header's stuck class. Dispose
 * releases both links.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Layouts;
using DORRIMEX.Blazor.Shared.UI.Components;
using System;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common.Widgets;

namespace DORRIMEX.CMS.Module.Shop.Layouts;

public class _2024_NV : LayoutComponentBase, IDisposable
{
    private BasketDTO _basket;
    /// <summary>
    /// True while the sentinel is outside the viewport; read when the header's class is built.
    /// </summary>
    private bool _headerIsStuck = false;
    private bool _setup = false;
    /// <summary>
    /// Kept so Dispose can release the handle the script uses to call IsIntersecting.
    /// </summary>
    private DotNetObjectReference<_2024_NV> _objRef;

    [Inject]
    private IStringLocalizer<_2024> L { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private IWebBasketService BasketService { get; set; }

    [Inject]
    private IWebsiteService WebsiteService { get; set; }

    /// <summary>
    /// For example, a null basket or a null TotalPrice yields an empty string, and the button then
    /// shows no total.
    /// </summary>
    private string _basketTotal => _basket?.TotalPrice == null ? "" : CurrencyFormatter.ToFormattedCurrencyString(_basket.TotalPrice, _basket.CurrencyCode);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "shop-container-oldstyle");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "id", "header");
        builder.AddAttribute(4, "class", "header " + (_headerIsStuck ? "stuck" : ""));
        builder.OpenComponent<HeaderBars._2024>(5);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", "shop-body");
        builder.AddAttribute(9, "class", "body");

        builder.OpenComponent<SectionOutlet>(10);
        builder.AddComponentParameter(11, "SectionName", "basket-side-menu");
        builder.CloseComponent();

        builder.OpenElement(13, "main");
        builder.AddAttribute(14, "id", "main");
        // The sentinel is the first child of main, so it leaves the viewport as soon as the top of
        // main scrolls out of view.
        builder.AddMarkupContent(15, "<div id=\"scroll-check\"></div>\r\n            ");
        builder.AddContent(16, Body);
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "footer");
        builder.OpenComponent<_Footer>(20);
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the body div, which therefore also contains the footer.
        builder.CloseElement();

        builder.OpenComponent<_Toast>(22);
        builder.CloseComponent();

        builder.OpenComponent<_Modal>(24);
        builder.AddComponentParameter(25, "IsGlobal", true);
        builder.CloseComponent();

        builder.OpenComponent<SectionOutlet>(27);
        builder.AddComponentParameter(28, "SectionName", "modal-section");
        builder.CloseComponent();

        // Renders into the outlet named basket-button-container rather than here, and is rebuilt
        // on every render of this layout so the label follows the latest basket.
        builder.OpenComponent<SectionContent>(30);
        builder.AddComponentParameter(31, "SectionName", "basket-button-container");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(33, "a");
            // While any basket item is loading, "disabled" is appended, giving "button expanded
            // success disabled".
            content.AddAttribute(34, "class", "button expanded success " + (_basket?.AnyItemsLoading ?? false ? "disabled" : ""));
            content.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
            content.OpenElement(36, "span");
            content.AddContent(37, L["Checkout"].Value);
            content.AddContent(38, " ");
            content.AddContent(39, string.IsNullOrEmpty(_basketTotal) ? "" : " - Total " + _basketTotal);
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<SectionOutlet>(41);
        builder.AddComponentParameter(42, "SectionName", "light-box-container");
        builder.CloseComponent();

        // Closes the outermost div, so the overlays and outlets above are its children.
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    protected override async Task OnInitializedAsync()
    {
        // Overwrites whatever an update event may have stored during the await.
        _basket = await BasketService.GetBasketExt(true);
    }

    void OnClickCheckout()
    {
        // The side menu is closed first; navigation stays client-side, with no forced reload.
        BasketService.NotifySideMenuOpen(false);
        NavManager.NavigateTo("/summary", false);
    }

    private async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Registration happens once, guarded by _setup; the flag is set before the await so that
    /// overlapping renders cannot register twice.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!_setup)
        {
            _setup = true;

            _objRef = DotNetObjectReference.Create(this);
            await JSRuntime.InvokeVoidAsync("window.setupWatcher", "scroll-check", _objRef);
        }
    }

    [JSInvokable]
    public async Task IsIntersecting(bool isIntersecting)
    {
        // Comparing the old and new state means repeated reports of the same visibility cause no
        // render.
        var wasHeaderStuck = _headerIsStuck;
        _headerIsStuck = !isIntersecting;
        if (wasHeaderStuck != _headerIsStuck)
            await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // Without unsubscribing, the service would keep a reference to this layout and call it
        // after disposal.
        BasketService.OnBasketUpdated -= OnBasketUpdated;
        _objRef?.Dispose();
    }
}
