/*
 * A variant of the layout with the SelreDor_2024 component and its own footer inside main, an
 * optional background video, and a single modal outlet. OnInitialized looks up the first
 * BasicPageInfo widget on the current page through the website service, sets its ShouldRender to
 * false, and keeps it. BuildRenderTree then shows the video block only when that widget has a hero
 * image URL. Basket handling matches Layout2024: loaded once at start, refreshed through
 * OnBasketUpdated, and unsubscribed in Dispose.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Shared.UI.HeaderBars;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;



namespace DORRIMEX.CMS.Module.TrackEntry.Layouts;

public class Layout2024SelreDor : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Typed to Layout2024, so the Checkout text comes from the same resources as that layout.
    /// </summary>
    [Inject] private IStringLocalizer<Layout2024> L { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IWebsiteService WebsiteService { get; set; }

    /// <summary>
    /// Stays null when the page has no widgets or no BasicPageInfo widget, and the video is then
    /// hidden.
    /// </summary>
    private BasicPageInfo _basicPageInfo;

    private BasketDTO _basket;
    private string _basketTotal
    {
        get
        {
            return _basket?.TotalPrice != null ? _basket.TotalPrice.ToFormattedCurrencyString(_basket.CurrencyCode) : "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The hero image URL only decides whether the block appears; the markup plays a fixed
        // video and does not use the URL.
        if (!string.IsNullOrEmpty(_basicPageInfo?.HeroImageUrl))
        {
            builder.AddMarkupContent(0, "<article class=\"video-container \"><div class=\"frame-container\"><video src=\"https://media.example/manual/videos/homepage-desktop.mp4\" autoplay loop playsinline muted></video></div>\r\n        <div class=\"overlay\"></div></article>");
        }

        // Unlike Layout2024, the footer is rendered inside main, before main is closed.
        builder.OpenElement(1, "main");
        builder.AddAttribute(2, "id", "main");

        builder.OpenComponent<SelreDor_2024>(3);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n    ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "content");
        builder.AddContent(7, Body);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n\r\n    ");

        builder.OpenComponent<Layout2024SelreDorFooter>(9);
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n\r\n");

        builder.OpenComponent<_Toast>(11);
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\r\n");

        builder.OpenComponent<_Modal>(13);
        builder.AddComponentParameter(14, "IsGlobal", true);
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n");

        builder.OpenComponent<SectionOutlet>(16);
        builder.AddComponentParameter(17, "SectionName", "modal-section");
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\r\n");

        builder.OpenComponent<SectionOutlet>(19);
        builder.AddComponentParameter(20, "SectionName", "light-box-container");
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\r\n");

        // Same checkout button as Layout2024, placed through the basket-button-container section.
        builder.OpenComponent<SectionContent>(22);
        builder.AddComponentParameter(23, "SectionName", "basket-button-container");
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)BuildCheckoutButton);
        builder.CloseComponent();
    }

    private void BuildCheckoutButton(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "button expanded success " + (_basket?.AnyItemsLoading ?? false ? "disabled" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
        builder.OpenElement(3, "span");
        builder.AddContent(4, L["Checkout"].Value);
        builder.AddContent(5, " ");
        builder.AddContent(6, string.IsNullOrEmpty(_basketTotal) ? "" : " - Total " + _basketTotal);
        builder.CloseElement();
        builder.CloseElement();
    }
    
    protected override void OnInitialized()
    {
        // Subscribed before the widget lookup so the early return below cannot skip it, leaving
        // Dispose a matching unsubscribe.
        BasketService.OnBasketUpdated += OnBasketUpdated;

        // A missing web page, page, or widget list ends the lookup with _basicPageInfo left null.
        if (WebsiteService?.WebPage?.Page?.Widgets == null) return;
        if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
        {
            _basicPageInfo = WebsiteService?.WebPage?.Page?.Widgets?.OfType<BasicPageInfo>().FirstOrDefault();

            if (_basicPageInfo != null)
            {
                // This changes the shared page model, so any other reader of this widget sees
                // ShouldRender as false too.
                _basicPageInfo.ShouldRender = false;
            }
        }
    }

    /// <summary>
    /// The first render may run before this completes, with no basket and no total shown.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _basket = await BasketService.GetBasketExt();
    }

    private void OnClickCheckout()
    {
        BasketService.NotifySideMenuOpen(false);
        NavManager.NavigateTo("/summary");
    }

    /// <summary>
    /// Replaces the basket on every update and re-renders; fromInitialized is not used.
    /// </summary>
    private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;

        this.StateHasChanged();

        return Task.FromResult(0);
    }

    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
