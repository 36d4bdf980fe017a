/*
 * Lays out the page: a header, the routed body in main, footer, toast, a global modal, three named
 * section outlets, and a checkout button pushed into the basket-button section. The button's label
 * and styling come from _basket. _basket is loaded once in OnInitializedAsync and then replaced
 * each time the basket service raises OnBasketUpdated. The handler is attached in OnInitialized
 * and detached in Dispose, so those two must stay paired. Clicking the button closes the side menu
 * and then navigates to the summary page.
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

/// <summary>
/// Same layout as Layout2024 but marks header and main with a "testing" class. It uses Layout2024's
/// localizer resources.
/// </summary>
public class Layout2024Testing : LayoutComponentBase, IDisposable
{
    [Inject] private IStringLocalizer<Layout2024> L { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IWebBasketService BasketService { get; set; }
    [Inject] private IWebsiteService WebsiteService { get; set; }

    private BasketDTO _basket;
    /// <summary>
    /// Read again on every render, so it always reflects the current _basket. It is empty when
    /// there is no basket or no TotalPrice, and otherwise formatted with the basket's own
    /// CurrencyCode.
    /// </summary>
    private string _basketTotal
    {
        get
        {
            return _basket?.TotalPrice != null ? _basket.TotalPrice.ToFormattedCurrencyString(_basket.CurrencyCode) : "";
        }
    }
    /// <summary>
    /// Sequence numbers are fixed literals that Blazor uses to diff renders. From the header onward
    /// they run one higher than in Layout2024 because of the extra Class parameter. Keep them
    /// unique and rising when adding markup.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Circuit_2021>(0);
        // Only difference in the header from Layout2024: passes the "testing" class.
        builder.AddComponentParameter(1, "Class", "testing");
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");

        builder.OpenElement(3, "main");
        builder.AddAttribute(4, "id", "main");
        builder.AddAttribute(5, "class", "track-entry testing");
        builder.AddContent(6, Body);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n\r\n");

        builder.OpenComponent<_Footer>(8);
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n\r\n");

        builder.OpenComponent<_Toast>(10);
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n");

        builder.OpenComponent<_Modal>(12);
        builder.AddComponentParameter(13, "IsGlobal", true);
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n");

        builder.OpenComponent<SectionOutlet>(15);
        builder.AddComponentParameter(16, "SectionName", "modal-section");
        builder.CloseComponent();
        builder.AddMarkupContent(17, "\r\n");

        builder.OpenComponent<SectionOutlet>(18);
        builder.AddComponentParameter(19, "SectionName", "modal-section-2");
        builder.CloseComponent();
        builder.AddMarkupContent(20, "\r\n");

        builder.OpenComponent<SectionOutlet>(21);
        builder.AddComponentParameter(22, "SectionName", "light-box-container");
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\r\n");

        // Supplies the checkout button to the "basket-button-container" outlet placed elsewhere.
        builder.OpenComponent<SectionContent>(24);
        builder.AddComponentParameter(25, "SectionName", "basket-button-container");
        builder.AddComponentParameter(26, "ChildContent", (RenderFragment)BuildCheckoutButton);
        builder.CloseComponent();
    }
    private void BuildCheckoutButton(RenderTreeBuilder builder)
    {
        // The anchor has no href, so navigation happens only through the onclick handler.
        builder.OpenElement(0, "a");
        // Only visual; clicking still runs OnClickCheckout while items load.
        builder.AddAttribute(1, "class", "button expanded success " + (_basket?.AnyItemsLoading ?? false ? "disabled" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
        builder.OpenElement(3, "span");
        builder.AddContent(4, L["Checkout"].Value);
        builder.AddContent(5, " ");
        // Example: with no total the span reads "Checkout " with a trailing space. With total
        // "€120.00" it reads "Checkout  - Total €120.00", with two spaces.
        builder.AddContent(6, string.IsNullOrEmpty(_basketTotal) ? "" : " - Total " + _basketTotal);
        builder.CloseElement();
        builder.CloseElement();
    }
    protected override void OnInitialized()
    {
        // Balanced by the removal in Dispose; both are needed to avoid callbacks after disposal.
        BasketService.OnBasketUpdated += OnBasketUpdated;
    }
    /// <summary>
    /// Until this completes, _basket is null, so the button shows no total and no disabled class.
    /// The awaited result replaces any basket an update event assigned in the meantime.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _basket = await BasketService.GetBasketExt();
    }
    /// <summary>
    /// The side menu is closed before navigating so it is not left open on the summary page.
    /// </summary>
    private void OnClickCheckout()
    {
        BasketService.NotifySideMenuOpen(false);
        NavManager.NavigateTo("/summary");
    }
    private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        // Replaces the whole basket; the total and disabled state are recomputed on the next
        // render.
        _basket = basket;

        this.StateHasChanged();

        // The handler's work is synchronous, so it returns an already completed task.
        return Task.FromResult(0);
    }
    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
    }
}
