/*
 * Renders an event page as a Blazor component from the EventInfo widget found on the current web
 * page. It shows a hero image, breadcrumbs, a title block with noise limits, a main column of
 * product groups and a side column of venue, timetable, guide, contact, FAQ, services and legal
 * details. On first parameter set it asks the product service for live prices, stock and vehicle
 * makes and writes them onto the widget's group variants. It also listens to the basket service:
 * basket updates refresh prices and re-render, and an optional-extras request opens a popup for
 * the matching basket item. Its subscriptions are made in OnInitialized and removed in Dispose.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Common;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Common.Widgets.TrackEntry;
using DORRIMEX.CMS.Module.TrackEntry.Components;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Pages;

public class _EventInfo : ComponentBase, IDisposable
{
    /// <summary>
    /// Sentinel noise value: a limit equal to -1 is printed as "Unsilenced" instead of a dB(A)
    /// figure.
    /// </summary>
    private const decimal UnsilencedNoiseLimit = -1;

    [Inject]
    private IStringLocalizer<_EventInfo> L { get; set; }

    [Inject]
    private IWebsiteService WebsiteService { get; set; }

    [Inject]
    private IProductService ProductService { get; set; }

    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IWebBasketService BasketService { get; set; }

    /// <summary>
    /// Latest basket received from OnBasketUpdated; null until the first update arrives, and
    /// OnBasketShowOptionalExtras searches it for the item to show.
    /// </summary>
    private BasketDTO _basket;

    /// <summary>
    /// When not null, BuildRenderTree adds the optional-extras popup for this basket item; setting
    /// it back to null hides the popup.
    /// </summary>
    private BasketItemDTO _optionalExtrasToShow;

    private EventInfo _eventInfo;
    /// <summary>
    /// Filled by RefreshPrices from the product data response and passed to every group view; null
    /// until that call succeeds.
    /// </summary>
    private List<VehicleMakeDTO> _vehicleMakes;

    [Parameter]
    public string? PageUrl { get; set; }

    /// <summary>
    /// Each helper uses its own fixed range of sequence numbers (hero 0–10, breadcrumbs 11–13,
    /// title 14–51, grid 52–55, main 56–66, side 68–155, gallery and popup 156–161), so Blazor's
    /// diff can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(_eventInfo?.MainImageBanner_Desktop))
        {
            RenderHeroImage(builder);
        }

        // Breadcrumbs render even when no EventInfo widget was found; Overrides is then null.
        builder.OpenComponent<_Breadcrumbs>(11);
        builder.AddComponentParameter(12, "PageUrl", PageUrl);
        builder.AddComponentParameter(13, "Overrides", _eventInfo?.Breadcrumbs);
        builder.CloseComponent();

        if (!string.IsNullOrEmpty(_eventInfo?.EventNamePart1) || !string.IsNullOrEmpty(_eventInfo?.EventNamePart2))
        {
            RenderPageTitle(builder);
        }

        // Both columns read _eventInfo without null checks, so the grid is only built when the
        // widget exists.
        if (_eventInfo is not null)
        {
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "grid-container");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "grid-x grid-margin-x");

            RenderMainColumn(builder);
            RenderSideColumn(builder);

            builder.CloseElement();
            builder.CloseElement();
        }

        if (_eventInfo?.Gallery?.Photos?.Count > 0)
        {
            builder.OpenComponent<_PhotoGallery>(156);
            builder.AddComponentParameter(157, "Widget", _eventInfo.Gallery);
            builder.CloseComponent();
        }

        if (_optionalExtrasToShow is not null)
        {
            builder.OpenComponent<_OptionalExtra>(158);
            builder.AddComponentParameter(159, "AddedToBasket", false);
            builder.AddComponentParameter(160, "OnClose", EventCallback.Factory.Create(this, OnCloseOptionalExtras));
            builder.AddComponentParameter(161, "ParentBasketItem", _optionalExtrasToShow);
            builder.CloseComponent();
        }
    }

    private void RenderHeroImage(RenderTreeBuilder builder)
    {
        // Alt and title text join both name parts with a space; a missing part leaves a leading or
        // trailing space.
        var eventName = _eventInfo.EventNamePart1 + " " + _eventInfo.EventNamePart2;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "hero-image with-bottom-border");
        builder.OpenElement(2, "picture");

        // The mobile banner is added as a picture source for viewports up to 40em wide; wider
        // screens, or pages without a mobile banner, fall back to the desktop img.
        if (!string.IsNullOrEmpty(_eventInfo.MainImageBanner_Mobile))
        {
            builder.OpenElement(3, "source");
            builder.AddAttribute(4, "media", "(max-width: 40em)");
            builder.AddAttribute(5, "srcset", _eventInfo.MainImageBanner_Mobile);
            builder.CloseElement();
        }

        builder.OpenElement(6, "img");
        builder.AddAttribute(7, "src", _eventInfo.MainImageBanner_Desktop);
        builder.AddAttribute(8, "alt", eventName);
        builder.AddAttribute(9, "title", eventName);
        builder.CloseElement();

        builder.CloseElement();
        // Overlay div sits after the picture inside the hero container.
        builder.AddMarkupContent(10, "<div class=\"overlay\"></div>");
        builder.CloseElement();
    }

    private void RenderPageTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "grid-container");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "page-title");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "grid-x");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "cell small-12 large-9");

        builder.OpenElement(22, "h1");
        builder.OpenElement(23, "em");
        builder.AddContent(24, _eventInfo?.EventNamePart1);
        builder.CloseElement();
        builder.AddContent(25, " ");
        builder.AddContent(26, _eventInfo?.EventNamePart2);
        builder.CloseElement();

        // _eventInfo is dereferenced directly here because this method is only called after the
        // name check in BuildRenderTree found a non-empty part.
        if (!string.IsNullOrEmpty(_eventInfo.EventDate))
        {
            builder.OpenElement(27, "h3");
            builder.AddContent(28, _eventInfo.EventDate);
            builder.CloseElement();
        }

        // Venue and layout share one heading, shown when either is set.
        if (!string.IsNullOrEmpty(_eventInfo.VenueFullName) || !string.IsNullOrEmpty(_eventInfo.CircuitLayout))
        {
            builder.OpenElement(29, "h3");
            builder.AddContent(30, _eventInfo.VenueFullName);
            builder.AddContent(31, " ");
            builder.AddContent(32, _eventInfo.CircuitLayout);
            builder.CloseElement();
        }

        // Static is printed before drive-by; each RenderNoiseLimit call reserves three sequence
        // numbers (38–40, then 41–43) so both can render in one pass.
        if (_eventInfo.NoiseLimitDriveBy.HasValue || _eventInfo.NoiseLimitStatic.HasValue)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "noise-limits");
            builder.OpenElement(35, "h5");
            builder.AddContent(36, L["NoiseLimits"].Value);
            builder.AddMarkupContent(37, ":\r\n");
            RenderNoiseLimit(builder, 38, _eventInfo.NoiseLimitStatic, "static");
            RenderNoiseLimit(builder, 41, _eventInfo.NoiseLimitDriveBy, "drive-by");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (!string.IsNullOrEmpty(_eventInfo.LogoImageUrl))
        {
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "cell show-for-large large-3");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "icon-container");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "icon");
            builder.OpenElement(50, "img");
            builder.AddAttribute(51, "src", _eventInfo.LogoImageUrl);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Writes one noise figure: null writes nothing, -1 writes " Unsilenced", and any other value
    /// writes the number then the unit and label, e.g. 105 with "static" gives "105 dB(A) static".
    /// </summary>
    private static void RenderNoiseLimit(RenderTreeBuilder builder, int sequence, decimal? limit, string label)
    {
        // A null limit compares unequal to -1 here, so it reaches the HasValue test and is
        // skipped.
        if (limit == UnsilencedNoiseLimit)
        {
            builder.AddMarkupContent(sequence, " Unsilenced\r\n");
        }
        else if (limit.HasValue)
        {
            builder.AddContent(sequence + 1, limit);
            builder.AddMarkupContent(sequence + 2, " dB(A) " + label + "\r\n");
        }
    }

    private void RenderMainColumn(RenderTreeBuilder builder)
    {
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "cell small-12 large-7");

        // Description HTML is inserted as raw markup through MarkupString rather than as encoded
        // text.
        if (!string.IsNullOrEmpty(_eventInfo?.Description.Value))
        {
            builder.AddContent(58, (MarkupString)_eventInfo.Description.Value);
        }

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "group-view");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "standard-product-view");

        // One group view per widget group; all share the same vehicle makes list and the event's
        // testing flag, and show the prices RefreshPrices wrote onto their variants.
        foreach (var group in _eventInfo.Groups)
        {
            builder.OpenComponent<_GroupView>(63);
            builder.AddComponentParameter(64, "Group", group);
            builder.AddComponentParameter(65, "VehicleMakes", _vehicleMakes);
            builder.AddComponentParameter(66, "IsTesting", _eventInfo.IsTesting);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSideColumn(RenderTreeBuilder builder)
    {
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "cell small-12 large-5");
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "grid-x grid-margin-x");

        // The whole circuit block depends on CircuitLayout alone; its h6 still prints the venue
        // name, which may be empty.
        if (!string.IsNullOrEmpty(_eventInfo.CircuitLayout))
        {
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "cell small-12 medium-6 large-12");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "additional-info");

            builder.OpenElement(76, "h3");
            builder.AddContent(77, L["CircuitLayout"].Value);
            builder.CloseElement();

            builder.OpenElement(79, "h6");
            builder.AddContent(80, _eventInfo.VenueFullName);
            builder.AddContent(81, " - ");
            builder.AddContent(82, _eventInfo.CircuitLayout);
            builder.CloseElement();

            // Uploaded layout images go to a lightbox on a white background; otherwise a single
            // image address is composed from the venue name and layout joined by a hyphen.
            if (_eventInfo.CircuitLayoutImages?.Count > 0)
            {
                builder.OpenComponent<_LightBox>(83);
                builder.AddComponentParameter(84, "Pictures", _eventInfo.CircuitLayoutImages);
                builder.AddComponentParameter(85, "BackgroundColor", "white");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(86, "img");
                builder.AddAttribute(87, "class", "no-filter");
                builder.AddAttribute(88, "src", "https://static.example/manual/circuits/" + _eventInfo.VenueFullName + "-" + _eventInfo.CircuitLayout + ".png");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // Each timetable entry becomes one table row with its time and name cells.
        if (_eventInfo.Timetable?.Count > 0)
        {
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "cell small-12 medium-6 large-12");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "additional-info");

            builder.OpenElement(93, "h3");
            builder.AddContent(94, L["Timetable"].Value);
            builder.CloseElement();

            builder.OpenElement(96, "table");
            builder.OpenElement(97, "tbody");

            foreach (var entry in _eventInfo.Timetable)
            {
                builder.OpenElement(98, "tr");
                builder.OpenElement(99, "td");
                builder.AddContent(100, entry.Time);
                builder.CloseElement();
                builder.OpenElement(102, "td");
                builder.AddContent(103, entry.Name);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(_eventInfo.TrackdayGuide?.Value))
        {
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "cell small-12 medium-6 large-12");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "additional-info");

            builder.OpenElement(108, "h3");
            builder.AddContent(109, L["TrackDayGuide"].Value);
            builder.CloseElement();

            builder.AddContent(111, (MarkupString)_eventInfo.TrackdayGuide.Value);

            builder.CloseElement();
            builder.CloseElement();
        }

        // One shared cell wraps contact and FAQ, each rendered only when its own HTML is
        // non-empty.
        if (!string.IsNullOrEmpty(_eventInfo.ContactDetails?.Value) || !string.IsNullOrEmpty(_eventInfo.FAQDetails?.Value))
        {
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "cell small-12 medium-6 large-12");

            if (!string.IsNullOrEmpty(_eventInfo.ContactDetails?.Value))
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "additional-info");
                builder.OpenElement(116, "h3");
                builder.AddContent(117, L["ContactDetails"].Value);
                builder.CloseElement();
                builder.AddContent(119, (MarkupString)_eventInfo.ContactDetails.Value);
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(_eventInfo.FAQDetails?.Value))
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "additional-info");
                builder.OpenElement(122, "h3");
                builder.AddContent(123, L["FAQ"].Value);
                builder.CloseElement();
                builder.AddContent(125, (MarkupString)_eventInfo.FAQDetails.Value);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        if (_eventInfo.Services?.Count > 0)
        {
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "cell small-12");

            builder.OpenElement(128, "h3");
            builder.AddContent(129, L["Services Availiable"].Value);
            builder.CloseElement();

            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "services-availiable");

            // The last service is captured so divider lines go only between services: three
            // services give two dividers. The test is by reference, not by value.
            var lastService = _eventInfo.Services.Last();
            foreach (var service in _eventInfo.Services)
            {
                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "class", "img");
                builder.OpenComponent<_LightBox>(135);
                builder.AddComponentParameter(136, "Pictures", service.Images);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "class", "desc");
                builder.OpenElement(140, "h5");
                builder.AddContent(141, service.Name);
                builder.CloseElement();
                builder.OpenElement(143, "p");
                // Service descriptions are rendered as raw markup.
                builder.AddContent(144, (MarkupString)service.Description);
                builder.CloseElement();
                builder.CloseElement();

                if (!ReferenceEquals(service, lastService))
                {
                    builder.AddMarkupContent(145, "<div class=\"line\"></div>");
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // Legal text is fixed markup and appears only for testing events.
        if (_eventInfo.IsTesting)
        {
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "cell small-12");
            builder.OpenElement(148, "div");
            builder.AddAttribute(149, "class", "legal");

            builder.OpenElement(150, "h3");
            builder.AddContent(151, L["Legal"].Value);
            builder.CloseElement();

            builder.AddMarkupContent(153, "<p>All vehicles participating in an CALRENO test day must comply with our noise silencing levels and <a href=\"https://static.example/documents/Track%20limits.pdf\" target=\"_blank\">Track limit regulations</a>.</p>");
            builder.AddMarkupContent(154, "<p>Should your championship’s regulations permit your vehicle to run above our noise limits you must contact the relevant circuit before you finalise your booking.</p>");
            builder.AddMarkupContent(155, "<p><strong>Please note that Battery Electric Vehicles are not currently permitted to take part on CALRENO test days.</strong></p>");

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Handlers are attached before the early return, so Dispose always has a matching pair to
    /// detach whether or not a widget was found.
    /// </summary>
    protected override void OnInitialized()
    {
        BasketService.OnBasketUpdated += OnBasketUpdated;
        BasketService.OnBasketShowOptionalExtras += OnBasketShowOptionalExtras;

        // Any missing link from the service to the widget list leaves _eventInfo null, and the
        // page renders only its breadcrumbs.
        if (WebsiteService?.WebPage?.Page?.Widgets is null)
        {
            return;
        }

        if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
        {
            // Only the first EventInfo widget on the page is used; others are ignored.
            _eventInfo = WebsiteService?.WebPage.Page.Widgets.OfType<EventInfo>().FirstOrDefault();

            if (_eventInfo is not null)
            {
                _eventInfo.ShouldRender = false;
            }
        }
    }


    /// <summary>
    /// The flag is set before awaiting RefreshPrices because that method returns at once while it
    /// is false; as the flag lives on the widget, later parameter sets for the same widget skip the
    /// fetch.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_eventInfo is not null)
        {
            if (!_eventInfo.RefreshedPrices)
            {
                _eventInfo.RefreshedPrices = true;
                await RefreshPrices();
            }
        }
    }


    /// <summary>
    /// The basket is stored first because OnBasketShowOptionalExtras looks items up in _basket. If
    /// a popup is open, it is rebuilt against the new basket: the item is refreshed and its extras
    /// pruned again, or the popup closes when the item is gone. StateHasChanged is needed because
    /// the service raises this event outside the component's own event handling.
    /// </summary>
    private async Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;

        if (_optionalExtrasToShow is not null)
        {
            OnBasketShowOptionalExtras(_optionalExtrasToShow);
        }

        await RefreshPrices();

        StateHasChanged();
    }

    private void OnBasketShowOptionalExtras(BasketItemDTO item)
    {
        // The incoming item's extras list is kept before the lookup and then put on the basket's
        // copy of the item, which becomes the popup item.
        var extras = item.OptionalExtras;
        // Searches every item group for an item with the same Id; with no match the popup is
        // cleared.
        var basketItem = _basket.ItemGroups.SelectMany(a => a.Items)
            .FirstOrDefault(a => a.Id == item.Id);

        if (basketItem is not null)
        {
            _optionalExtrasToShow = basketItem;
            _optionalExtrasToShow.OptionalExtras = extras;

            // Remove optional extras that reach their max quantity per basket item
            for (int i = extras.Count - 1; i >= 0; i--)
            {
                var optionalExtra = extras[i];
                // A null or zero MaxPurchaseAmount means no cap, so the extra always stays.
                if (optionalExtra.MaxPurchaseAmount is not null && optionalExtra.MaxPurchaseAmount != 0)
                {
                    // see how many have been added to my basket
                    var amountInBasket = basketItem.ChildItems?.Where(a => a.ItemId == optionalExtra.ItemId).Sum(a => a.QuantityRequired);

                    // Child items with the extra's ItemId are summed by QuantityRequired; with a
                    // cap of 2 and two children of quantity 1 the sum is 2 and the extra is
                    // removed. If ChildItems is null the sum is null, the comparison is false, and
                    // the extra stays.
                    if (amountInBasket >= optionalExtra.MaxPurchaseAmount)
                    {
                        // The loop runs from the end so RemoveAt does not shift entries that have
                        // not been checked yet.
                        _optionalExtrasToShow.OptionalExtras.RemoveAt(i);
                    }
                }
            }
        }
        else
        {
            _optionalExtrasToShow = null;
        }

        StateHasChanged();
    }

    /// <summary>
    /// Does nothing until OnParametersSetAsync has set RefreshedPrices. It then makes one product
    /// service call with every group Id and copies the returned data onto matching variants by
    /// group Id and then ItemId. Variants with no match keep their current values.
    /// </summary>
    protected async Task RefreshPrices()
    {
        if (_eventInfo is null || !_eventInfo.RefreshedPrices)
        {
            return;
        }

        // With no groups the service call is skipped and _vehicleMakes keeps its value.
        var productIds = _eventInfo.Groups.Select(g => g.Id).ToList();

        if (productIds.Count > 0)
        {
            var response = await ProductService.GetTrackEntryProductData(productIds);

            if (response is not null)
            {
                _vehicleMakes = response.VehicleMakes;

                foreach (var group in response.Groups)
                {
                    var pageGroup = _eventInfo.Groups.FirstOrDefault(a => a.Id == group.GroupId);
                    if (pageGroup is not null)
                    {
                        foreach (var item in pageGroup.Variants)
                        {
                            var priceCheck = group.ProductData.FirstOrDefault(a => a.ItemId == item.ItemId);
                            if (priceCheck is not null)
                            {
                                item.UnitPriceIncVat = priceCheck.UnitPriceIncVAT;
                                item.OrigUnitPriceIncVat = priceCheck.OrigPriceIncVAT;
                                item.GatePriceIncVat = priceCheck.GatePriceIncVat;
                                // Each refreshed variant starts at quantity 1 and leaves its
                                // loading state, so the group view can show the price.
                                item.QuantityRequired = 1;
                                item.RemainingStock = priceCheck.StockRemaining;
                                item.SkuName = priceCheck.SkuName;
                                item.SkuShowBreakpoint = priceCheck.SkuShowBreakpoint;
                                item.PriceLoading = false;
                                item.MaxReservations = priceCheck.MaxReservations;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clearing the item hides the popup, and the basket side menu is then asked to open. Because
    /// the callback was created with this component as receiver, Blazor re-renders it afterwards.
    /// </summary>
    private void OnCloseOptionalExtras()
    {
        _optionalExtrasToShow = null;

        BasketService.NotifySideMenuOpen(true);
    }

    /// <summary>
    /// Detaches both handlers so the basket service stops calling into this component once it has
    /// been disposed.
    /// </summary>
    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
        BasketService.OnBasketShowOptionalExtras -= OnBasketShowOptionalExtras;
    }
}
