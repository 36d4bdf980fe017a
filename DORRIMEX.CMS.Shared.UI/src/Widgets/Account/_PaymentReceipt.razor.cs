/*
 * Renders a printable payment receipt for an order whose id comes from the current URL's query
 * string. OnParametersSetAsync reads the orderid parameter, parses it as a GUID and loads the
 * receipt through the account service. It sets the _loading flag before the call and clears it
 * afterwards. BuildRenderTree reads that flag and the loaded receipt to show a loading indicator,
 * an error message or the full receipt. The receipt has a header with customer and business
 * details, product and payment tables, and a footer whose subtotal, VAT breakdown, total, paid and
 * outstanding amounts are computed from the receipt's lines and payments at render time.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Account
{

    /// <summary>
    /// Component with no markup file: it builds its DOM directly in BuildRenderTree, so any layout
    /// change means editing the builder calls in that method.
    /// </summary>
    public class _PaymentReceipt : ComponentBase
    {
        [Parameter] public PageWidget Widget { get; set; }
        /// <summary>
        /// Every visible label is looked up through this localizer using its English text as the
        /// key.
        /// </summary>
        [Inject] private IStringLocalizer<_PaymentReceipt> L { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IAccountService AccountService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Starts true so that any render happening before the first OnParametersSetAsync completes
        /// shows the loading component instead of reading a null receipt.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Stays null when the URL has no valid order id or the service returns null;
        /// BuildRenderTree treats null as the error case.
        /// </summary>
        private PaymentReceiptDTO _paymentReceipt;
        protected override async Task OnParametersSetAsync()
        {
            // NavigationManager.Uri is absolute, so it can be parsed directly to reach the query
            // string.
            Uri myUri = new Uri(NavigationManager.Uri);
            // The whole query is lower-cased before parsing so the key matches "orderid" however
            // the link spells it, e.g. "?OrderId=..." still matches. Lower-casing the value does
            // no harm because GUID parsing ignores letter case. Get returns null when the key is
            // absent.
            var orderId = HttpUtility.ParseQueryString(myUri.Query.ToLower()).Get("orderid");
            // Only a value that is present and parses as a GUID triggers a fetch; a missing or
            // malformed id skips the service call.
            if (!string.IsNullOrEmpty(orderId) && Guid.TryParse(orderId, out var orderGuid))
            {
                // Set before awaiting so that a render triggered while the request is in flight
                // keeps showing the loader.
                _loading = true;
                _paymentReceipt = await AccountService.GetPaymentReceipt(orderGuid);
            }
            // Cleared whether or not a fetch happened, so the next render shows either the receipt
            // or the error message.
            _loading = false;
            
        }
        /// <summary>
        /// Each builder call takes a fixed literal sequence number in source order, and the
        /// renderer uses these numbers to match frames between renders. They must not be computed,
        /// and loop bodies reuse the same numbers on every iteration. Every OpenElement needs
        /// exactly one matching CloseElement, or all later content nests under the wrong parent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // VAT percentages are divided by this before P0 formatting, because P0 multiplies its
            // input by 100 and shows no decimals.
            int percentDivisor = 100;
            // Outside the browser runtime, for example when the component renders on a server,
            // only the loading indicator is produced, so receipt markup is built only inside the
            // browser.
            if (_loading || !RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                __builder.OpenComponent<_Loading>(0);
                __builder.CloseComponent();
                return;
            }
            // Null here means no valid order id or no receipt from the service; the early return
            // skips every step below that dereferences the receipt.
            if (_paymentReceipt == null)
            {
                // Two static error paragraphs, emitted as raw HTML markup rather than as escaped
                // text.
                __builder.AddMarkupContent(1, "<p class=\"error\">Error loading payment receipt.</p>\r\n    ");
                __builder.AddMarkupContent(2, "<p class=\"error\">Please make sure you have to the correct link.</p>");
                return;
            }

            var receipt = _paymentReceipt;
            // The header reads every address field and address.Country.Name, so the receipt must
            // carry a non-null address with a country.
            var address = receipt.CustomerAddress;

            // An outer wrapper and a page element marked size A4 hold the whole printable
            // document, with header, body and footer nested inside.
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "payment-receipt");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "page");
            __builder.AddAttribute(7, "size", "A4");

            // Header: customer details on the left, business details on the right
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "header");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "grid-x");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "cell small-9");
            __builder.OpenElement(14, "h1");
            __builder.AddContent(15, L["Payment Receipt"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n                        ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "box-1");
            __builder.OpenElement(19, "div");
            __builder.OpenElement(20, "strong");
            __builder.AddContent(21, L["Booking Reference"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\r\n                            ");
            __builder.OpenElement(23, "div");
            __builder.AddContent(24, receipt.OrderRef);
            __builder.CloseElement();
            __builder.AddMarkupContent(25, "\r\n                            ");
            __builder.OpenElement(26, "div");
            __builder.OpenElement(27, "p");
            __builder.AddContent(28, L["Document Date"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(29, "\r\n                            ");
            __builder.OpenElement(30, "div");
            __builder.AddContent(31, receipt.DocumentDate.ToShortDateString());
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n                        ");
            __builder.OpenElement(33, "p");
            __builder.AddContent(34, receipt.CustomerName);
            __builder.CloseElement();
            __builder.AddMarkupContent(35, "\r\n                        ");
            __builder.OpenElement(36, "p");
            __builder.AddContent(37, address.CompanyName);
            __builder.CloseElement();
            __builder.AddMarkupContent(38, "\r\n                        ");
            __builder.OpenElement(39, "p");
            __builder.AddContent(40, address.Line1);
            __builder.CloseElement();
            __builder.AddMarkupContent(41, "\r\n                        ");
            __builder.OpenElement(42, "p");
            __builder.AddContent(43, address.Line2);
            __builder.CloseElement();
            __builder.AddMarkupContent(44, "\r\n                        ");
            __builder.OpenElement(45, "p");
            __builder.AddContent(46, address.Town);
            __builder.CloseElement();
            __builder.AddMarkupContent(47, "\r\n                        ");
            __builder.OpenElement(48, "p");
            __builder.AddContent(49, address.County);
            __builder.CloseElement();
            __builder.AddMarkupContent(50, "\r\n                        ");
            __builder.OpenElement(51, "p");
            __builder.AddContent(52, address.Postcode);
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\r\n                        ");
            __builder.OpenElement(54, "p");
            __builder.AddContent(55, address.Country.Name);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(56, "\r\n                    ");
            __builder.OpenElement(57, "div");
            __builder.AddAttribute(58, "class", "cell small-3");
            __builder.AddMarkupContent(59, "<img src=\"https://images.company.example/logos/company-logo-horz-black.png\">\r\n                        ");
            __builder.OpenElement(60, "p");
            __builder.AddContent(61, receipt.BusinessName);
            __builder.CloseElement();
            // The business address is a single comma-separated string, and each non-empty piece
            // becomes its own paragraph. For example, "Unit 4,,Main Road, Town" gives "Unit 4",
            // "Main Road" and " Town", because the pieces are not trimmed. The block is skipped
            // entirely when the address is empty.
            if (!string.IsNullOrEmpty(receipt.BusinessAddress))
            {
                foreach (var addressPart in receipt.BusinessAddress.Split(",", StringSplitOptions.RemoveEmptyEntries))
                {
                    __builder.OpenElement(62, "p");
                    __builder.AddContent(63, addressPart);
                    __builder.CloseElement();
                }
            }
            __builder.AddMarkupContent(64, "<p>&nbsp;</p>");
            // The phone and email lines are emitted only when present, each as a link using the
            // tel: or mailto: scheme.
            if (!string.IsNullOrEmpty(receipt.BusinessPhone))
            {
                __builder.OpenElement(65, "p");
                __builder.OpenElement(66, "a");
                __builder.AddAttribute(67, "href", "tel:" + receipt.BusinessPhone);
                __builder.AddContent(68, receipt.BusinessPhone);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(receipt.BusinessEmail))
            {
                __builder.OpenElement(69, "p");
                __builder.OpenElement(70, "a");
                __builder.AddAttribute(71, "href", "mailto:" + receipt.BusinessEmail);
                __builder.AddContent(72, receipt.BusinessEmail);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.AddMarkupContent(73, "<p><a href=\"https://www.company.example\" target=\"_blank\">www.company.example</a></p>");
            // These three closes end the right-hand cell, the header grid and the header element.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(74, "\r\n            ");

            // Body: products and payments
            __builder.OpenElement(75, "div");
            __builder.AddAttribute(76, "class", "body");
            __builder.OpenElement(77, "h3");
            __builder.AddContent(78, L["Products"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(79, "\r\n                ");
            __builder.OpenElement(80, "div");
            __builder.AddAttribute(81, "class", "product-table");
            __builder.OpenElement(82, "p");
            __builder.AddAttribute(83, "class", "header");
            __builder.AddContent(84, L["Product Name"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(85, "\r\n                    ");
            __builder.OpenElement(86, "p");
            __builder.AddAttribute(87, "class", "header");
            __builder.AddContent(88, L["Qty"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(89, "\r\n                    ");
            __builder.OpenElement(90, "p");
            __builder.AddAttribute(91, "class", "header");
            __builder.AddContent(92, L["Vat"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(93, "\r\n                    ");
            __builder.OpenElement(94, "p");
            __builder.AddAttribute(95, "class", "header");
            __builder.AddContent(96, L["Unit Price"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(97, "\r\n                    ");
            __builder.OpenElement(98, "p");
            __builder.AddAttribute(99, "class", "header");
            __builder.AddContent(100, L["Total Price"].Value);
            __builder.CloseElement();
            // Each line group emits one name paragraph, then five paragraphs per line in the same
            // order as the five header cells above, so the table's columns stay aligned.
            foreach (var lineGroup in receipt.LineGroups)
            {
                __builder.OpenElement(101, "p");
                __builder.AddAttribute(102, "class", "group-name");
                __builder.AddContent(103, lineGroup.Name);
                __builder.AddContent(104, " ");
                // The venue is appended after a dash only when it is set; otherwise an empty
                // string is added and the row shows just the group name.
                __builder.AddContent(105, string.IsNullOrEmpty(lineGroup.VenueFullName) ? "" : " - " + lineGroup.VenueFullName);
                __builder.CloseElement();
                foreach (var line in lineGroup.Lines)
                {
                    __builder.OpenElement(106, "p");
                    __builder.AddContent(107, line.Name);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(108, "\r\n                            ");
                    __builder.OpenElement(109, "p");
                    __builder.AddContent(110, line.Quantity.ToString());
                    __builder.CloseElement();
                    __builder.AddMarkupContent(111, "\r\n                            ");
                    __builder.OpenElement(112, "p");
                    // The value is scaled by percentDivisor before P0 formatting; a null
                    // VatPercent makes the whole expression null, so the cell renders empty.
                    __builder.AddContent(113, (line.VatPercent / percentDivisor)?.ToString("P0"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(114, "\r\n                            ");
                    __builder.OpenElement(115, "p");
                    // The unit price shown includes VAT and is formatted in the receipt's currency
                    // to two decimal places.
                    __builder.AddContent(116, CurrencyFormatter.ToFormattedCurrencyString(line.UnitPriceIncVAT, receipt.CurrencyCode, 2));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(117, "\r\n                            ");
                    __builder.OpenElement(118, "p");
                    // The row total is quantity times the VAT-inclusive unit price, e.g. 3 × 12.00
                    // = 36.00. Quantity is cast to decimal? so the multiplication is done in
                    // nullable decimal.
                    __builder.AddContent(119, CurrencyFormatter.ToFormattedCurrencyString((decimal?)line.Quantity * line.UnitPriceIncVAT, receipt.CurrencyCode, 2));
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(120, "\r\n                ");
            __builder.OpenElement(121, "h3");
            __builder.AddContent(122, L["Payments"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(123, "\r\n                ");
            __builder.OpenElement(124, "div");
            __builder.AddAttribute(125, "class", "payment-table");
            __builder.OpenElement(126, "p");
            __builder.AddAttribute(127, "class", "header");
            __builder.AddContent(128, L["Date"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(129, "\r\n                    ");
            __builder.OpenElement(130, "p");
            __builder.AddAttribute(131, "class", "header");
            __builder.AddContent(132, L["Type"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(133, "\r\n                    ");
            __builder.OpenElement(134, "p");
            __builder.AddAttribute(135, "class", "header");
            __builder.AddContent(136, L["Amount Inc Vat"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(137, "\r\n                    ");
            __builder.OpenElement(138, "p");
            __builder.AddAttribute(139, "class", "header");
            __builder.AddContent(140, L["Details"].Value);
            __builder.CloseElement();
            // Emits four paragraphs per payment, matching the four headers. The date uses the full
            // current-culture ToString, unlike the short document date in the header.
            foreach (var payment in receipt.Payments)
            {
                __builder.OpenElement(141, "p");
                __builder.AddContent(142, payment.Date.ToString());
                __builder.CloseElement();
                __builder.AddMarkupContent(143, "\r\n                        ");
                __builder.OpenElement(144, "p");
                __builder.AddContent(145, payment.Type);
                __builder.CloseElement();
                __builder.AddMarkupContent(146, "\r\n                        ");
                __builder.OpenElement(147, "p");
                __builder.AddContent(148, CurrencyFormatter.ToFormattedCurrencyString(payment.AmountIncVat, receipt.CurrencyCode, 2));
                __builder.CloseElement();
                __builder.AddMarkupContent(149, "\r\n                        ");
                __builder.OpenElement(150, "p");
                __builder.AddContent(151, payment.AdditionalInfo);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(152, "\r\n            ");

            // Footer: totals and business information
            __builder.OpenElement(153, "div");
            __builder.AddAttribute(154, "class", "footer");
            // The total uses the same VAT-inclusive price times quantity as each row's Total Price
            // cell, so it equals the sum of those cells. Paid is the sum of every payment's
            // amount. Example: lines of 2 × 50 and 1 × 30 give a total of 130, and a single
            // payment of 100 gives paid 100.
            var totalPrice = receipt.LineGroups.Sum(l => l.Lines.Sum(a => a.UnitPriceIncVAT * a.Quantity));
            var paid = receipt.Payments.Sum(a => a.AmountIncVat);
            __builder.OpenElement(155, "div");
            __builder.AddAttribute(156, "class", "grid-x");
            __builder.AddMarkupContent(157, "<div class=\"cell small-6\"></div>\r\n                    ");
            __builder.OpenElement(158, "div");
            __builder.AddAttribute(159, "class", "cell small-6");
            __builder.OpenElement(160, "div");
            __builder.AddAttribute(161, "class", "payment-summary");
            __builder.OpenElement(162, "div");
            __builder.AddAttribute(163, "class", "row");
            __builder.OpenElement(164, "p");
            __builder.OpenElement(165, "strong");
            __builder.AddContent(166, L["Subtotal"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(167, "\r\n                                ");
            __builder.OpenElement(168, "p");
            // The subtotal is the VAT-exclusive counterpart of totalPrice, summed over every line
            // in every group.
            __builder.AddContent(169, CurrencyFormatter.ToFormattedCurrencyString(receipt.LineGroups.Sum(l => l.Lines.Sum(a => a.UnitPriceExcVAT * a.Quantity)), receipt.CurrencyCode, 2));
            __builder.CloseElement();
            __builder.CloseElement();
            // Builds one VAT row per distinct VatPercent, sorted by rate in ascending order. Each
            // row's amount is the sum of (inc − exc) × quantity over its lines. Example: two lines
            // at rate 20, with prices 12/10 and quantity 3, and 24/20 and quantity 1, give 6 + 4 =
            // 10. Groups whose amount is not above zero, such as a zero-rate group, are dropped
            // and get no row; null amounts fail the same test.
            var vatRows = (from b in receipt.LineGroups.SelectMany(l => l.Lines)
                           group b by b.VatPercent into g
                           orderby g.Key
                           select new { VatPerecent = g.Key, Amount = g.Sum(a => (a.UnitPriceIncVAT - a.UnitPriceExcVAT) * a.Quantity) }).ToList().Where(a => a.Amount > 0).ToList();
            foreach (var vatRow in vatRows)
            {
                __builder.OpenElement(170, "div");
                __builder.AddAttribute(171, "class", "row");
                __builder.OpenElement(172, "p");
                __builder.OpenElement(173, "strong");
                __builder.AddContent(174, L["Vat"].Value);
                __builder.AddContent(175, " (");
                // Uses the same scaling as the product table, so this label matches that table's
                // VAT column.
                __builder.AddContent(176, (vatRow.VatPerecent / percentDivisor)?.ToString("P0"));
                __builder.AddContent(177, ")");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(178, "\r\n                                        ");
                __builder.OpenElement(179, "p");
                __builder.AddContent(180, CurrencyFormatter.ToFormattedCurrencyString(vatRow.Amount, receipt.CurrencyCode, 2));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenElement(181, "div");
            __builder.AddAttribute(182, "class", "row");
            __builder.OpenElement(183, "p");
            __builder.OpenElement(184, "strong");
            __builder.AddContent(185, L["Total"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(186, "\r\n                                ");
            __builder.OpenElement(187, "p");
            __builder.AddContent(188, CurrencyFormatter.ToFormattedCurrencyString(totalPrice, receipt.CurrencyCode, 2));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(189, "\r\n                            ");
            __builder.OpenElement(190, "div");
            __builder.AddAttribute(191, "class", "row");
            __builder.OpenElement(192, "p");
            __builder.AddContent(193, L["Paid"].Value);
            __builder.CloseElement();
            __builder.AddMarkupContent(194, "\r\n                                ");
            __builder.OpenElement(195, "p");
            __builder.AddContent(196, CurrencyFormatter.ToFormattedCurrencyString(paid, receipt.CurrencyCode, 2));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(197, "\r\n                            ");
            __builder.OpenElement(198, "div");
            __builder.AddAttribute(199, "class", "row");
            __builder.OpenElement(200, "p");
            __builder.OpenElement(201, "strong");
            __builder.AddContent(202, L["To Pay"].Value);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(203, "\r\n                                ");
            __builder.OpenElement(204, "p");
            // The outstanding balance is total minus paid; with the example above it is 130 − 100
            // = 30. It becomes negative when payments exceed the total.
            __builder.AddContent(205, CurrencyFormatter.ToFormattedCurrencyString(totalPrice - paid, receipt.CurrencyCode, 2));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(206, "\r\n                ");
            __builder.OpenElement(207, "div");
            __builder.AddAttribute(208, "class", "footer-info");
            __builder.OpenElement(209, "div");
            __builder.AddAttribute(210, "class", "grid-x grid-margin-x");
            __builder.OpenElement(211, "div");
            __builder.AddAttribute(212, "class", "cell auto");
            __builder.OpenElement(213, "p");
            __builder.AddContent(214, L["Registered Office"].Value);
            __builder.AddContent(215, ": ");
            // Here the business address is printed as one unsplit string, unlike in the header.
            __builder.AddContent(216, receipt.BusinessAddress);
            __builder.CloseElement();
            __builder.AddMarkupContent(217, "\r\n                            ");
            __builder.OpenElement(218, "div");
            __builder.AddAttribute(219, "class", "box-2");
            __builder.OpenElement(220, "p");
            __builder.AddContent(221, L["Vat"].Value);
            __builder.AddContent(222, ": ");
            // The VAT number line is always emitted, even when the value is empty, while the
            // company number line below appears only when set.
            __builder.AddContent(223, receipt.BusinessVat);
            __builder.CloseElement();
            if (!string.IsNullOrEmpty(receipt.BusinessCompanyNumber))
            {
                __builder.OpenElement(224, "p");
                __builder.AddContent(225, L["Company No"].Value);
                __builder.AddContent(226, ": ");
                __builder.AddContent(227, receipt.BusinessCompanyNumber);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(228, "\r\n                        ");
            // Static list written as fixed markup in the right-hand footer cell; it does not
            // depend on the receipt data.
            __builder.AddMarkupContent(229, "<div class=\"cell shrink\"><ul><li>Brands Hatch</li>\r\n                                <li>Donington Park</li>\r\n                                <li>Cadwell Park</li>\r\n                                <li>Oulton Park</li>\r\n                                <li>Snetterton</li>\r\n                                <li>Bedford Autodrome</li>\r\n                                <li>Circuito De Navarra</li></ul></div>");
            // These five closes end, in order, the footer grid, footer-info, footer, page and
            // payment-receipt elements; adding or removing one would unbalance the tree.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
