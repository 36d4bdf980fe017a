/*
 * Renders the e-documents of one order in the account area. OnParametersSetAsync reads an order id
 * from the page address and fetches that order's documents through the e-document service.
 * BuildRenderTree then shows a loader, an error or a grid of per-item rows, and every PDF and
 * wallet link in it points at an endpoint under the configured HostUrl. After the first render the
 * browser's user agent is read over JS interop to choose between iOS wallet links and an Android
 * badge, and a re-render is requested so they appear.
 */
using System;
using System.Threading.Tasks;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.eDocument;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Web;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Account
{
    public class _eDocuments : ComponentBase
    {
        [Inject]
        private IStringLocalizer<_eDocuments> L { get; set; }
        [Inject]
        private IWebsiteService WebsiteService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }
        [Inject]
        private IToastService ToastService { get; set; }
        [Inject]
        private IEDocumentService eDocumentService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public PageWidget Widget { get; set; }

        /// <summary>
        /// Stays null when the address has no parsable order id, and also holds any null the
        /// service returns; both cases render the error paragraphs.
        /// </summary>
        private eDocumentResponseDTO _response;
        /// <summary>
        /// Starts true so the very first render shows the loader before any fetch has run.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Both flags are false until the user agent is read after the first render, so earlier
        /// renders use the non-iOS layout: plain Download buttons and no wallet badge.
        /// </summary>
        private bool _isIOS;
        private bool _isAndroid;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The loader also covers any runtime other than the browser (WebAssembly) one, so a
            // render outside the browser never reaches the document markup.
            if (_loading || !RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                builder.OpenComponent<_Loading>(0);
                builder.CloseComponent();
                return;
            }

            // Reached when no valid order id was found or the service gave back null.
            if (_response == null)
            {
                builder.AddMarkupContent(1, "<p class=\"error\">Error loading eDocuments.</p>\r\n    ");
                builder.AddMarkupContent(2, "<p class=\"error\">Please make sure you have to the correct link.</p>");
                return;
            }

            // Every link below is HostUrl plus an API path plus an id plus the current ISO
            // language; with HostUrl H, order G and language en, the download-all link becomes
            // H/api/eDocument/PdfAll/G/en.
            var hostUrl = Configuration["HostUrl"];
            var language = WebsiteService.CurrentIsoLanguage;

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "grid-container");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "grid-x grid-margin-x");
            builder.AddAttribute(7, "style", "margin-bottom: 20px");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "cell small-12 medium-auto");
            // iOS is tested first, so an agent that matched both flags gets the iOS link; when
            // neither flag is set the header cell is still opened and closed, just left empty.
            if (_isIOS)
            {
                builder.OpenElement(10, "a");
                builder.AddAttribute(11, "class", "add-to-wallet apple");
                builder.AddAttribute(12, "href", hostUrl + "/api/eDocument/AppleAll/" + _response.OrderId.ToString() + "/" + language);
                builder.AddAttribute(13, "target", "_blank");
                builder.AddMarkupContent(14, "<img src=\"https://images.clubsite.example/images/add-to-wallet/apple/en/US-UK_Add_to_Apple_Wallet_RGB_101421.svg\">");
                builder.CloseElement();
            }
            else if (_isAndroid)
            {
                builder.AddMarkupContent(15, "<a class=\"add-to-wallet android\"><img src=\"https://images.clubsite.example/images/add-to-wallet/android/enGB_add_to_google_wallet_add-wallet-badge.svg\"></a>");
            }
            builder.CloseElement();

            // A null or empty item list hides the Download All button; the same test further down
            // swaps the rows for an apology paragraph.
            if (_response.Items?.Count > 0)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "cell small-12 medium-shrink");
                builder.OpenElement(18, "a");
                builder.AddAttribute(19, "class", "button large");
                builder.AddAttribute(20, "href", hostUrl + "/api/eDocument/PdfAll/" + _response.OrderId.ToString() + "/" + language);
                builder.AddAttribute(21, "target", "_blank");
                builder.AddMarkupContent(22, "<i class=\"fas fa-download\"></i>\r\n                        ");
                builder.OpenElement(23, "span");
                builder.AddContent(24, L["Download All"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (_response.Items?.Count > 0)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "e-documents-container");
                // Each row shows index, category and name, event and date, and a PDF icon; the
                // icon links to the same per-item PDF endpoint as the Download button but opens in
                // the same tab.
                foreach (var item in _response.Items)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "row");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "index");
                    builder.OpenElement(31, "div");
                    builder.OpenElement(32, "span");
                    builder.AddContent(33, item.Index);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(34, "\r\n                        ");
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "product-name");
                    builder.OpenElement(37, "p");
                    builder.AddContent(38, item.ProductCategory);
                    builder.CloseElement();
                    builder.AddMarkupContent(39, "\r\n                            ");
                    builder.OpenElement(40, "p");
                    builder.AddContent(41, item.ProductName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(42, "\r\n                        ");
                    builder.OpenElement(43, "div");
                    builder.AddAttribute(44, "class", "event-name");
                    builder.OpenElement(45, "p");
                    builder.AddContent(46, item.EventName);
                    builder.CloseElement();
                    builder.AddMarkupContent(47, "\r\n                            ");
                    builder.OpenElement(48, "p");
                    builder.AddContent(49, item.ProductDate);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(50, "\r\n                        ");
                    builder.OpenElement(51, "div");
                    builder.AddAttribute(52, "class", "icon");
                    builder.OpenElement(53, "a");
                    builder.AddAttribute(54, "href", hostUrl + "/api/eDocument/Pdf/" + item.OrderItemId.ToString() + "/" + language);
                    builder.AddMarkupContent(55, "<i class=\"fas fa-file-pdf\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(56, "\r\n                        ");
                    builder.OpenElement(57, "div");
                    // On iOS each item gets a wallet pass link for that single item instead of the
                    // Download button; Android and all other agents get the Download button.
                    if (_isIOS)
                    {
                        builder.OpenElement(58, "a");
                        builder.AddAttribute(59, "class", "add-to-wallet apple");
                        builder.AddAttribute(60, "href", hostUrl + "/api/eDocument/Apple/" + item.OrderItemId.ToString() + "/" + language);
                        builder.AddAttribute(61, "target", "_blank");
                        builder.AddMarkupContent(62, "<img src=\"https://images.clubsite.example/images/add-to-wallet/apple/en/US-UK_Add_to_Apple_Wallet_RGB_101421.svg\">");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(63, "a");
                        builder.AddAttribute(64, "class", "button");
                        builder.AddAttribute(65, "href", hostUrl + "/api/eDocument/Pdf/" + item.OrderItemId.ToString() + "/" + language);
                        builder.AddAttribute(66, "target", "_blank");
                        builder.AddMarkupContent(67, "<i class=\"fas fa-download\"></i>\r\n                                    ");
                        builder.OpenElement(68, "span");
                        builder.AddContent(69, L["Download"].Value);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(70, "<p class=\"error\">Sorry we coudn't find any documents for you to view/download. Please check your confirmation email or get in contact with us.</p>");
            }
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            var uri = NavigationManager.Uri;
            // The whole query string is lower-cased before parsing so the key matches in any case,
            // e.g. ?OrderId= or ?ORDERID=; lower-casing the value does no harm because Guid
            // parsing ignores hex case.
            string orderIdText = HttpUtility.ParseQueryString(new Uri(uri).Query.ToLower()).Get("orderid");
            // A missing or malformed id skips the fetch and leaves _response as it was (null on
            // first load), so the error message shows.
            if (!string.IsNullOrEmpty(orderIdText) && Guid.TryParse(orderIdText, out Guid orderId))
            {
                // Set again because this runs on every parameter change; the framework renders
                // once the fetch starts awaiting, and that render shows the loader rather than the
                // previous order's data.
                _loading = true;
                _response = await eDocumentService.GetEDocument(orderId);
            }

            // Cleared whether or not a fetch was attempted, so the loader does not stay up after a
            // normal finish.
            _loading = false;
        }

        /// <summary>
        /// The wallet links follow the browser's user agent, read once the widget has rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The agent string comes from a JavaScript eval of navigator.userAgent, done only
                // on the first render, so the check runs once per component instance.
                var userAgent = await JsRuntime.InvokeAsync<string>("eval", "navigator.userAgent");
                // Matching is by case-sensitive substring; e.g. an agent containing "(iPad;" sets
                // _isIOS.
                _isIOS = userAgent.Contains("iPhone") || userAgent.Contains("iPad");
                _isAndroid = userAgent.Contains("Android");
                // Needed because the flags change after rendering and nothing else would trigger
                // the re-render that shows the wallet links.
                StateHasChanged();
            }
        }
    }
}
