/*
 * A hand-built render tree for a page layout: the Circuit_2021 component, the page body inside a
 * main element, footer, toast and global modal hosts, and named section outlets that other pages
 * can render modals and light boxes into. A checkout button is pushed into the
 * basket-button-container section. It shows the basket total and gets a disabled class while any
 * basket item is loading. The basket is loaded once at start and then replaced each time the
 * basket service raises OnBasketUpdated. The handler is subscribed in OnInitialized and removed in
 * Dispose, so a disposed layout gets no more updates.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.HeaderBars;
using DORRIMEX.CMS.Shared.UI.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Layouts;

public class Layout2024 : LayoutComponentBase, IDisposable
{
    [Inject] private IStringLocalizer<Layout2024> L { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IWebsiteService WebsiteService { get; set; }

    private BasketDTO _basket;
    /// <summary>
    /// Empty when there is no basket or no total, which makes BuildCheckoutButton drop the Total
    /// suffix.
    /// </summary>
    private string _basketTotal
    {
        get
        {
            return _basket?.TotalPrice != null ? _basket.TotalPrice.ToFormattedCurrencyString(_basket.CurrencyCode) : "";
        }
    }
    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches frames by them across
    /// renders; inserting a frame means renumbering the ones after it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Circuit_2021>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\r\n\r\n");

        builder.OpenElement(2, "main");
        builder.AddAttribute(3, "id", "main");
        builder.AddAttribute(4, "class", "track-entry");
        builder.AddContent(5, Body);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\r\n\r\n");

        builder.OpenComponent<_Footer>(7);
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n\r\n");

        builder.OpenComponent<_Toast>(9);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\r\n");

        builder.OpenComponent<_Modal>(11);
        builder.AddComponentParameter(12, "IsGlobal", true);
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\r\n");

        builder.OpenComponent<SectionOutlet>(14);
        builder.AddComponentParameter(15, "SectionName", "modal-section");
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\r\n");

        builder.OpenComponent<SectionOutlet>(17);
        builder.AddComponentParameter(18, "SectionName", "modal-section-2");
        builder.CloseComponent();
        builder.AddMarkupContent(19, "\r\n");

        builder.OpenComponent<SectionOutlet>(20);
        builder.AddComponentParameter(21, "SectionName", "light-box-container");
        builder.CloseComponent();
        builder.AddMarkupContent(22, "\r\n");

        builder.OpenComponent<SectionContent>(23);
        builder.AddComponentParameter(24, "SectionName", "basket-button-container");
        // SectionContent lets this layout supply the button while a SectionOutlet named
        // basket-button-container elsewhere decides where it appears.
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)BuildCheckoutButton);
        builder.CloseComponent();
    }
    private void BuildCheckoutButton(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        // A null basket counts as not loading, so no disabled class is added before the basket
        // arrives.
        builder.AddAttribute(1, "class", "button expanded success " + (_basket?.AnyItemsLoading ?? false ? "disabled" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
        builder.OpenElement(3, "span");
        builder.AddContent(4, L["Checkout"].Value);
        builder.AddContent(5, " ");
        // With a total the span reads the localized Checkout text, a space, then " - Total " and
        // the formatted amount.
        builder.AddContent(6, string.IsNullOrEmpty(_basketTotal) ? "" : " - Total " + _basketTotal);
        builder.CloseElement();
        builder.CloseElement();
    }
    protected override void OnInitialized()
    {
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }
    protected override async Task OnInitializedAsync()
    {
        // Renders that run before this returns see a null basket, so the button shows no total
        // yet.
        _basket = await BasketService.GetBasketExt();
    }
    private void OnClickCheckout()
    {
        // Closes the side menu before navigating to the summary page.
        BasketService.NotifySideMenuOpen(false);
        NavManager.NavigateTo("/summary");
    }
    /// <summary>
    /// fromInitialized is ignored; every update replaces the basket and re-renders. A completed
    /// task is returned because nothing is awaited.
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
