/*
 * Renders the check-in page for one order item, with a different layout for each authentication
 * state. OnInitialized picks up the page's BasicPageInfo widget for the header and subscribes to
 * authentication changes. OnInitializedAsync reads the order item id from the URL's "id" query
 * parameter and loads its order info. When that info has a coordinator phone number, it also sets
 * a top-bar contact fragment. BuildRenderTree shows either a static loading view or an
 * AuthorizeView driven by the shared _loading, _orderInfo and _basicPageInfo fields. Each
 * authentication change reloads the order info with the stored id, and Dispose removes the
 * handler.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shared;
using DORRIMEX.CMS.Module.TrackEntry.Components.SelreDor;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Runtime.InteropServices;
using System.Web;

namespace DORRIMEX.CMS.Module.TrackEntry.Pages;

public class _SelreDor_CheckIn : ComponentBase, IDisposable
{
    [Parameter] public string? PageUrl { get; set; }
    [Inject] IStringLocalizer<_EventInfo> L { get; set; } = default!;
    [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject] TopBarIconService TopBarIconService { get; set; } = default!;
    [Inject] ITrackEntryService TrackEntryService { get; set; } = default!;
    [Inject] NavigationManager NavManager { get; set; } = default!;

    [Inject] IWebsiteService WebsiteService { get; set; } = default!;
    [Inject] IProductService ProductService { get; set; } = default!;
    [Inject] IToastService ToastService { get; set; } = default!;
    [Inject] IWebBasketService BasketService { get; set; } = default!;

    /// <summary>
    /// Starts true so the Authorized branch shows only a spinner until OnInitializedAsync has
    /// finished its first load.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Stays null when the page has no widgets or no BasicPageInfo among them, which is why every
    /// read in BuildRenderTree goes through ?. first.
    /// </summary>
    private BasicPageInfo _basicPageInfo = default!;
    private OrderManageDTO _orderInfo = default!;
    /// <summary>
    /// Holds Guid.Empty until a valid id is parsed from the URL, and OnAuthenticationStateChanged
    /// reuses whatever value is here.
    /// </summary>
    private Guid _orderItemId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "check-in");

        // The "Browser" platform check is true only under the WebAssembly runtime. On any other
        // platform the page emits a static header plus a loading message, and no authorization UI.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "center-vertical");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page-title");
            // The heading appears when either part has text. For example, HeaderText1 "Event" with
            // HeaderText2 null gives <h1><em>Event</em> </h1>.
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
            // Fragment shown while the authentication state is still being resolved.
            builder.AddAttribute(16, nameof(AuthorizeView.Authorizing), (RenderFragment)(b =>
            {
                b.OpenElement(17, "div");
                b.AddAttribute(18, "class", "center-vertical");
                b.OpenComponent<_Loading>(19);
                b.CloseComponent();
                b.CloseElement();
            }));
            // Signed-out users get the page header, the order summary if it has already loaded,
            // and a _Login form.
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

                // _orderInfo is non-null here only after OnInitializedAsync parsed a valid id and
                // the service returned a value.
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
                        // An order without a company name is labelled as private.
                        b.AddMarkupContent(33, "<h2>Private</h2>");
                    }

                    b.OpenElement(34, "h3");
                    // FirstOrDefault yields null for an empty event list, so ?.EventDate passes
                    // null and the h3 stays empty.
                    b.AddContent(35, _orderInfo.Events.FirstOrDefault()?.EventDate);
                    b.CloseElement();

                    // The whole contact paragraph depends only on the name being set. The email
                    // and number are placed into the mailto: and tel: links exactly as stored.
                    if (!String.IsNullOrEmpty(_orderInfo.EventCoordName))
                    {
                        b.OpenElement(36, "div");
                        b.AddAttribute(37, "class", "grid-container contact-text");
                        b.OpenElement(38, "p");
                        b.AddMarkupContent(39, "If you have any questions or queries please dont hesistant to contact your dedicated event coordinator ");
                        b.AddContent(40, _orderInfo.EventCoordName);
                        b.AddContent(41, " via ");
                        b.OpenElement(42, "a");
                        b.AddAttribute(43, "href", "mailto:" + _orderInfo.EventCoordEmail);
                        b.AddContent(44, _orderInfo.EventCoordEmail);
                        b.CloseElement();
                        b.AddMarkupContent(45, " or ");
                        b.OpenElement(46, "a");
                        b.AddAttribute(47, "href", "tel:" + _orderInfo.EventCoordNumber);
                        b.AddContent(48, _orderInfo.EventCoordNumber);
                        b.CloseElement();
                        b.CloseElement();
                        b.CloseElement();
                    }
                }

                b.OpenElement(49, "div");
                b.AddAttribute(50, "class", "login");
                b.AddMarkupContent(51, "<p>Welcome to Selredor, please provide your email address to check in for your event.</p>");
                b.OpenComponent<_Login>(52);
                b.CloseComponent();
                b.CloseElement();
                b.CloseElement();
            }));
            builder.AddAttribute(53, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => b =>
            {
                // Checked first so the page shows no stale order data while a load triggered by an
                // authentication change is in progress.
                if (_loading)
                {
                    b.OpenComponent<_Loading>(54);
                    b.CloseComponent();
                    return;
                }

                if (_orderInfo is not null)
                {
                    if (!String.IsNullOrEmpty(_orderInfo.CompanyName))
                    {
                        b.OpenElement(55, "h2");
                        b.AddContent(56, _orderInfo.CompanyName);
                        b.CloseElement();
                    }
                    else
                    {
                        b.AddMarkupContent(57, "<h2>Private</h2>");
                    }

                    b.OpenElement(58, "h3");
                    b.AddContent(59, _orderInfo?.Events?.FirstOrDefault()?.EventDate);
                    b.CloseElement();

                    if (!String.IsNullOrEmpty(_orderInfo?.EventCoordName))
                    {
                        b.OpenElement(60, "div");
                        b.AddAttribute(61, "class", "grid-container contact-text");
                        b.OpenElement(62, "p");
                        b.AddMarkupContent(63, "If you have any questions or queries please dont hesistant to contact your dedicated event coordinator ");
                        b.AddContent(64, _orderInfo!.EventCoordName);
                        b.AddContent(65, " via ");
                        b.OpenElement(66, "a");
                        b.AddAttribute(67, "href", "mailto:" + _orderInfo.EventCoordEmail);
                        b.AddContent(68, _orderInfo.EventCoordEmail);
                        b.CloseElement();
                        b.AddMarkupContent(69, " or ");
                        b.OpenElement(70, "a");
                        b.AddAttribute(71, "href", "tel:" + _orderInfo.EventCoordNumber);
                        b.AddContent(72, _orderInfo.EventCoordNumber);
                        b.CloseElement();
                        b.CloseElement();
                        b.CloseElement();
                    }
                }

                // _CheckIn and the page widgets render even when _orderInfo is null, for example
                // when the URL carries no valid id.
                b.OpenComponent<_CheckIn>(73);
                b.CloseComponent();
                b.OpenComponent<_RenderWidgets>(75);
                b.AddComponentParameter(76, nameof(_RenderWidgets.PageUrl), PageUrl);
                b.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Subscribed here and removed in Dispose. The handler reloads the order once the user
        // signs in or out.
        AuthenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;

        // Without a widget list the header fields stay null and the render code skips them.
        if (WebsiteService?.WebPage?.Page?.Widgets is null)
            return;

        if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
        {
            // Only the first BasicPageInfo is used. Setting ShouldRender to false marks it so that
            // its content is drawn by this page's own header markup instead.
            _basicPageInfo = WebsiteService?.WebPage?.Page?.Widgets?.OfType<BasicPageInfo>()?.FirstOrDefault()!;
            if (_basicPageInfo is not null)
                _basicPageInfo.ShouldRender = false;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // NavManager.Uri is absolute, so the Uri constructor can split off the query string.
        Uri uri = new(NavManager.Uri);

        // The query is lowercased before parsing, so keys such as "ID" or "Id" still match "id".
        // Guid.TryParse accepts lowercase hex, so "?ID=3F25...01" still yields the same Guid. A
        // missing or malformed id leaves _orderInfo null.
        if (Guid.TryParse(HttpUtility.ParseQueryString(uri.Query.ToLower()).Get("id"), out Guid orderItemId))
        {
            _orderItemId = orderItemId;
            _orderInfo = await TrackEntryService.GetBasicOrderItemInfo(orderItemId);

            // The top-bar contact icon is set only when a phone number exists. The fragment
            // captures the loaded _orderInfo and passes it to _ContactEventCoord.
            if (!String.IsNullOrEmpty(_orderInfo?.EventCoordNumber))
            {
                TopBarIconService.ContactUs = builder =>
                {
                    builder.OpenComponent<_ContactEventCoord>(0);
                    builder.AddAttribute(1, nameof(_ContactEventCoord.OrderInfo), _orderInfo!);

                    builder.CloseComponent();
                };

                // Tells the top bar to redraw so that the new ContactUs fragment appears.
                TopBarIconService.NotifyOnRefresh();
            }
        }

        // Reached on both the parsed and unparsed paths, so the spinner never stays on after
        // initialisation.
        _loading = false;
    }

    private async void OnAuthenticationStateChanged(Task<AuthenticationState> task)
    {
        _loading = true;
        // Refetches with the stored _orderItemId, which is Guid.Empty if no valid id was ever
        // parsed.
        _orderInfo = await TrackEntryService.GetBasicOrderItemInfo(_orderItemId);
        _loading = false;

        // InvokeAsync moves the re-render onto the component's dispatcher, because the event can
        // fire outside the render context.
        await InvokeAsync(() => StateHasChanged());
    }

    public void Dispose()
    {
        AuthenticationStateProvider.AuthenticationStateChanged -= OnAuthenticationStateChanged;
    }
}
