/*
 * Lays out shop pages: a header bar, a basket side-menu outlet, the routed body under a banner, a
 * footer, then page-wide toast, modal and light-box slots. The basket is loaded at initialisation
 * and then replaced on each service update, and it drives a checkout button pushed into a named
 * section. After the first render a script watcher on a sentinel div toggles a sticky header
 * class. Dispose undoes the subscription and releases the script handle.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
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

namespace DORRIMEX.CMS.Module.Shop.Layouts;

public class _2024 : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Null until the first load returns; a null basket gives an empty total and no disabled class
    /// on the checkout button.
    /// </summary>
    private BasketDTO _basket;
    private bool _headerIsStuck = false;
    /// <summary>
    /// Set before the await, so a render during the script call cannot register a second watcher.
    /// </summary>
    private bool _setup = false;
    private DotNetObjectReference<_2024> _objRef;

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
    /// Empty when there is no basket or no total price, which drops the total from the button
    /// label.
    /// </summary>
    private string _basketTotal => _basket?.TotalPrice == null ? "" : CurrencyFormatter.ToFormattedCurrencyString(_basket.TotalPrice, _basket.CurrencyCode);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "shop-container-oldstyle");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "header " + (_headerIsStuck ? "stuck" : ""));
        builder.OpenComponent<HeaderBars._2024>(4);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "id", "shop-body");
        builder.AddAttribute(8, "class", "body");

        builder.OpenComponent<SectionOutlet>(9);
        builder.AddComponentParameter(10, "SectionName", "basket-side-menu");
        builder.CloseComponent();

        builder.OpenElement(12, "main");
        // The scroll-check sentinel sits under the banner; once it is scrolled out of view the
        // watcher reports false and the header gets its stuck class.
        builder.AddMarkupContent(13, "<div style=\"height: 227px; background-image: url('https://media.example/high-res/943bae01-e2b7-49fb-9948-45c10c9d1124.jpg'); background-size: cover; background-position: center;\"></div>\r\n            <div id=\"scroll-check\"></div>\r\n            ");
        builder.AddContent(14, Body);
        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "footer");
        builder.OpenComponent<_Footer>(18);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<_Toast>(20);
        builder.CloseComponent();

        builder.OpenComponent<_Modal>(22);
        builder.AddComponentParameter(23, "IsGlobal", true);
        builder.CloseComponent();

        builder.OpenComponent<SectionOutlet>(25);
        builder.AddComponentParameter(26, "SectionName", "modal-section");
        builder.CloseComponent();

        // The child content is shown wherever a SectionOutlet named basket-button-container is
        // rendered, not here, and it is rebuilt on each render of this layout so it follows
        // _basket.
        builder.OpenComponent<SectionContent>(28);
        builder.AddComponentParameter(29, "SectionName", "basket-button-container");
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(31, "a");
            content.AddAttribute(32, "class", "button expanded success " + (_basket?.AnyItemsLoading ?? false ? "disabled" : ""));
            content.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
            content.OpenElement(34, "span");
            content.AddContent(35, L["Checkout"].Value);
            content.AddContent(36, " ");
            // With a formatted total T the span reads the localized word, a space, then " - Total
            // T"; an empty total leaves only the word and the space.
            content.AddContent(37, string.IsNullOrEmpty(_basketTotal) ? "" : " - Total " + _basketTotal);
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<SectionOutlet>(39);
        builder.AddComponentParameter(40, "SectionName", "light-box-container");
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Subscribed before the initial load awaits, so updates raised during that load are not
        // missed.
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    protected override async Task OnInitializedAsync()
    {
        _basket = await BasketService.GetBasketExt(true);
    }

    void OnClickCheckout()
    {
        BasketService.NotifySideMenuOpen(false);
        NavManager.NavigateTo("/summary", false);
    }

    /// <summary>
    /// fromInitialized is ignored; InvokeAsync moves the rerender onto the component's dispatcher,
    /// since the event may fire outside it.
    /// </summary>
    private async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;
        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Uses a flag rather than firstRender; if the script call throws, the flag stays set and
        // setup is not retried.
        if (!_setup)
        {
            _setup = true;

            _objRef = DotNetObjectReference.Create(this);
            await JSRuntime.InvokeVoidAsync("window.setupWatcher", "scroll-check", _objRef);
        }
    }

    /// <summary>
    /// Called by the watcher: a visible sentinel means the header is not stuck. Only a change, such
    /// as false to true after scrolling past the banner, triggers a rerender.
    /// </summary>
    [JSInvokable]
    public async Task IsIntersecting(bool isIntersecting)
    {
        var wasHeaderStuck = _headerIsStuck;
        _headerIsStuck = !isIntersecting;
        if (wasHeaderStuck != _headerIsStuck)
            await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // Stops the service from calling a disposed layout, and releases the handle the script
        // uses to call back.
        BasketService.OnBasketUpdated -= OnBasketUpdated;
        _objRef?.Dispose();
    }
}
