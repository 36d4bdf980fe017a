/*
 * Renders the event-management page for one order group, with a different layout for each
 * authentication state. OnInitialized takes the first BasicPageInfo widget for the header.
 * OnInitializedAsync parses the group id from the URL's "id" query parameter and loads summary
 * order info for it. BuildRenderTree shows a static loading view outside the WebAssembly runtime,
 * and otherwise an AuthorizeView. Signed-in users get the order summary, a _OrderManage component
 * bound to the parsed group id, and the page widgets. Signed-out users get the header, the summary
 * if loaded, and a login form.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Runtime.InteropServices;
using System.Web;

namespace DORRIMEX.CMS.Module.TrackEntry.Pages;

public class _SelreDor_YourEvent : ComponentBase
{
    [Parameter] public string? PageUrl { get; set; }
    [Inject] IStringLocalizer<_EventInfo> L { get; set; } = default!;
    [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] ITrackEntryService TrackEntryService { get; set; } = default!;
    [Inject] NavigationManager NavManager { get; set; } = default!;

    [Inject] IWebsiteService WebsiteService { get; set; } = default!;
    [Inject] IProductService ProductService { get; set; } = default!;
    [Inject] IToastService ToastService { get; set; } = default!;
    [Inject] IWebBasketService BasketService { get; set; } = default!;

    /// <summary>
    /// Cleared only at the end of OnInitializedAsync. Until then the Authorized fragment renders
    /// just a spinner.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null when no BasicPageInfo widget exists, and every header read below guards for that with
    /// ?.
    /// </summary>
    private BasicPageInfo _basicPageInfo = default!;
    /// <summary>
    /// Nullable, because it stays null whenever the URL has no parsable id or the service returns
    /// nothing.
    /// </summary>
    private OrderManageDTO? _orderInfo;
    /// <summary>
    /// Remains Guid.Empty without a valid id, and that value is still passed to _OrderManage.
    /// </summary>
    private Guid _orderGroupId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "order-manage");

        // Off the WebAssembly runtime no authorization check is attempted, so this branch shows
        // only the header and a "Loading Event Details..." placeholder.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "center-vertical");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page-title");
            // Either header part alone is enough to emit the h1. The first part is wrapped in em,
            // and a space separates it from the second.
            if (!String.IsNullOrEmpty(_basicPageInfo?.HeaderText1) || !String.IsNullOrEmpty(_basicPageInfo?.HeaderText2))
            {
                builder.OpenElement(6, "h1");
                builder.OpenElement(7, "em");
                builder.AddContent(8, _basicPageInfo?.HeaderText1);
                builder.CloseElement();
                builder.AddContent(9, " ");
                builder.AddContent(10, _basicPageInfo?.HeaderText2);
                builder.CloseElement();
            }
            if (!String.IsNullOrEmpty(_basicPageInfo?.MainText))
                builder.AddContent(11, new MarkupString(_basicPageInfo.MainText));
            builder.CloseElement();

            builder.AddMarkupContent(13, "<h2>Loading Event Details...</h2>");
            builder.OpenComponent<_Loading>(14);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<AuthorizeView>(15);
            builder.AddAttribute(16, nameof(AuthorizeView.Authorizing), (RenderFragment)(b =>
            {
                b.OpenElement(17, "div");
                b.AddAttribute(18, "class", "center-vertical");
                b.OpenComponent<_Loading>(19);
                b.CloseComponent();
                b.CloseElement();
            }));
            // The NotAuthorized fragment still shows order details when they loaded, so a
            // signed-out visitor can see which event the link refers to before logging in.
            builder.AddAttribute(20, nameof(AuthorizeView.NotAuthorized), (RenderFragment<AuthenticationState>)(context => b =>
            {
                b.OpenElement(21, "div");
                b.AddAttribute(22, "class", "center-vertical");
                b.OpenElement(23, "div");
                b.AddAttribute(24, "class", "page-title");
                if (!String.IsNullOrEmpty(_basicPageInfo?.HeaderText1) || !String.IsNullOrEmpty(_basicPageInfo?.HeaderText2))
                {
                    b.OpenElement(25, "h1");
                    b.OpenElement(26, "em");
                    b.AddContent(27, _basicPageInfo?.HeaderText1);
                    b.CloseElement();
                    b.AddContent(28, " ");
                    b.AddContent(29, _basicPageInfo?.HeaderText2);
                    b.CloseElement();
                }
                if (!String.IsNullOrEmpty(_basicPageInfo?.MainText))
                    b.AddContent(30, new MarkupString(_basicPageInfo.MainText));
                b.CloseElement();

                if (_orderInfo is not null)
                {
                    if (!String.IsNullOrEmpty(_orderInfo.CompanyName))
                    {
                        b.OpenElement(31, "h2");
                        b.AddContent(32, _orderInfo.CompanyName);
                        b.CloseElement();
                    }
                    else
                    {
                        // An empty CompanyName is shown as a fixed "Private" heading.
                        b.AddMarkupContent(33, "<h2>Private</h2>");
                    }

                    b.OpenElement(34, "h3");
                    // An empty Events list makes FirstOrDefault return null, and the null content
                    // leaves the h3 blank.
                    b.AddContent(35, _orderInfo.Events.FirstOrDefault()?.EventDate);
                    b.CloseElement();

                    b.OpenElement(37, "h6");
                    b.AddContent(38, "Order Id - ");
                    // All order ids are joined with commas and no spaces. For example, OrderIds
                    // [101, 102] renders "Order Id - 101,102".
                    b.AddContent(39, String.Join(",", _orderInfo.OrderIds));
                    b.CloseElement();

                    // The coordinator block depends only on the name. Email and phone are
                    // concatenated into mailto: and tel: links whether or not they are empty.
                    if (!String.IsNullOrEmpty(_orderInfo.EventCoordName))
                    {
                        b.OpenElement(40, "div");
                        b.AddAttribute(41, "class", "grid-container contact-text");
                        b.OpenElement(42, "p");
                        b.AddMarkupContent(43, "If you have any questions or queries please dont hesistant to contact your dedicated event coordinator ");
                        b.AddContent(44, _orderInfo.EventCoordName);
                        b.AddContent(45, " via ");
                        b.OpenElement(46, "a");
                        b.AddAttribute(47, "href", "mailto:" + _orderInfo.EventCoordEmail);
                        b.AddContent(48, _orderInfo.EventCoordEmail);
                        b.CloseElement();
                        b.AddMarkupContent(49, " or ");
                        b.OpenElement(50, "a");
                        b.AddAttribute(51, "href", "tel:" + _orderInfo.EventCoordNumber);
                        b.AddContent(52, _orderInfo.EventCoordNumber);
                        b.CloseElement();
                        b.CloseElement();
                        b.CloseElement();
                    }
                }

                b.OpenElement(53, "div");
                b.AddAttribute(54, "class", "login");
                // The prompt text differs from the check-in page, but the same _Login component
                // handles sign-in.
                b.AddMarkupContent(55, "<p>Welcome to Selredor, please provide your email address to start managing your event.</p>");
                b.OpenComponent<_Login>(56);
                b.CloseComponent();
                b.CloseElement();
                b.CloseElement();
            }));
            builder.AddAttribute(57, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => b =>
            {
                // Returning early keeps the order summary and _OrderManage from rendering before
                // the first load completes.
                if (_loading)
                {
                    b.OpenComponent<_Loading>(58);
                    b.CloseComponent();
                    return;
                }

                if (_orderInfo is not null)
                {
                    if (!String.IsNullOrEmpty(_orderInfo.CompanyName))
                    {
                        b.OpenElement(59, "h2");
                        b.AddContent(60, _orderInfo.CompanyName);
                        b.CloseElement();
                    }
                    else
                    {
                        b.AddMarkupContent(61, "<h2>Private</h2>");
                    }

                    b.OpenElement(62, "h3");
                    // Same first-event date logic as the signed-out view, so both states show the
                    // same date for a given order.
                    b.AddContent(63, _orderInfo.Events.FirstOrDefault()?.EventDate);
                    b.CloseElement();

                    b.OpenElement(65, "h6");
                    b.AddContent(66, "Order Id - ");
                    b.AddContent(67, String.Join(",", _orderInfo.OrderIds));
                    b.CloseElement();

                    if (!String.IsNullOrEmpty(_orderInfo.EventCoordName))
                    {
                        b.OpenElement(68, "div");
                        b.AddAttribute(69, "class", "grid-container contact-text");
                        b.OpenElement(70, "p");
                        b.AddMarkupContent(71, "If you have any questions or queries please dont hesistant to contact your dedicated event coordinator ");
                        b.AddContent(72, _orderInfo.EventCoordName);
                        b.AddContent(73, " via ");
                        b.OpenElement(74, "a");
                        b.AddAttribute(75, "href", "mailto:" + _orderInfo.EventCoordEmail);
                        b.AddContent(76, _orderInfo.EventCoordEmail);
                        b.CloseElement();
                        b.AddMarkupContent(77, " or ");
                        b.OpenElement(78, "a");
                        b.AddAttribute(79, "href", "tel:" + _orderInfo.EventCoordNumber);
                        b.AddContent(80, _orderInfo.EventCoordNumber);
                        b.CloseElement();
                        b.CloseElement();
                        b.CloseElement();
                    }
                }

                // _OrderManage receives the group id parsed from the URL, not anything taken from
                // _orderInfo.
                b.OpenComponent<_OrderManage>(81);
                b.AddComponentParameter(82, nameof(_OrderManage.OrderGroupId), _orderGroupId);
                b.CloseComponent();
                // PageUrl is forwarded so that _RenderWidgets can resolve this page's widgets.
                b.OpenComponent<_RenderWidgets>(84);
                b.AddComponentParameter(85, nameof(_RenderWidgets.PageUrl), PageUrl);
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Leaves _basicPageInfo null when the page or its widget list is missing, and the header
        // markup is then skipped.
        if (WebsiteService?.WebPage?.Page?.Widgets is null)
            return;

        if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
        {
            // Takes the first BasicPageInfo widget and sets its ShouldRender to false, since this
            // page draws that widget's header and text itself.
            _basicPageInfo = WebsiteService?.WebPage?.Page?.Widgets?.OfType<BasicPageInfo>()?.FirstOrDefault()!;
            if (_basicPageInfo is not null)
                _basicPageInfo.ShouldRender = false;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // Builds a Uri from the absolute navigation address so that only its Query part is parsed.
        Uri uri = new(NavManager.Uri);

        // Lowercasing the query lets "ID=" or "Id=" match the "id" key, and Guid.TryParse accepts
        // the lowercased hex. If parsing fails, no service call is made and _orderInfo stays null.
        if (Guid.TryParse(HttpUtility.ParseQueryString(uri.Query.ToLower()).Get("id"), out Guid orderGroupId))
        {
            _orderGroupId = orderGroupId;
            // Loads group-level order info with GetBasicOrderInfo, which differs from the per-item
            // GetBasicOrderItemInfo call used on the check-in page.
            _orderInfo = await TrackEntryService.GetBasicOrderInfo(_orderGroupId);
        }

        // Cleared on every path, so a missing or malformed id still ends the spinner and shows
        // _OrderManage.
        _loading = false;
    }
}
