/*
 * Renders an event page for display-vehicle applications from the first EventInfo widget on the
 * current web page. When parameters are set, it finds that widget and flags it with ShouldRender =
 * false. It then asks the product service whether the event is on sale and, the first time it is
 * on sale, copies fresh prices onto the widget's variants. BuildRenderTree then emits the banner,
 * breadcrumbs, title and info bar. Next come either the package prices and apply options, or a
 * closed-applications message. The remaining widgets and an optional promo-code modal follow. The
 * widget object is the one held in the page's widget list, so the flags and prices written to it
 * are visible to any other code reading that list.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Pages
{
    /// <summary>
    /// Markup is built in code through BuildRenderTree. _showModal is the only UI state, and it is
    /// flipped by the event callbacks created below; those callbacks re-render this component.
    /// </summary>
    public class _EventInfo : ComponentBase
    {
        /// <summary>
        /// Passed unchanged to the breadcrumbs and the widget renderer. It plays no part in finding
        /// the EventInfo widget, which comes from WebsiteService.WebPage.
        /// </summary>
        [Parameter] public string? PageUrl { get; set; }

        [Inject] private IWebsiteService? WebsiteService { get; set; }
        /// <summary>
        /// Declared nullable, but it is dereferenced with ! once an EventInfo widget is found, so
        /// it must be registered for any page that carries one.
        /// </summary>
        [Inject] private IProductService? ProductService { get; set; }
        
        private bool _showModal;
        /// <summary>
        /// Overwritten with the service result on every parameter set that finds the widget.
        /// Otherwise it keeps its last value.
        /// </summary>
        private bool _isEventOnSale = true;
        
        /// <summary>
        /// Stays null when the page has no EventInfo widget. The banner, title, info bar and modal
        /// helpers check for null themselves. The price, package and apply helpers use ! and rely
        /// on the guard in BuildRenderTree.
        /// </summary>
        private EventInfo? _eventInfoPage;
        protected override async Task OnParametersSetAsync()
        {
            // Returning here leaves _eventInfoPage as it was; it is not reset to null.
            if (WebsiteService?.WebPage?.Page?.Widgets == null)
                return;
            
            if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
            {
                // Only the first EventInfo widget is used; any later ones in the list are ignored.
                _eventInfoPage = WebsiteService?.WebPage.Page.Widgets.OfType<EventInfo>().FirstOrDefault();
                if (_eventInfoPage != null)
                {
                    // Written onto the shared widget instance before any await, so the flag is
                    // already set when the sale check runs.
                    _eventInfoPage.ShouldRender = false;

                    // The sale check repeats on every parameter set, unlike the price refresh
                    // below, which is guarded by RefreshedPrices.
                    _isEventOnSale = await ProductService!.IsEventOnSale(_eventInfoPage.EventId);

                    // Prices are fetched at most once per widget instance, and only while the
                    // event is on sale. The flag is set before the awaits, so a parameter set that
                    // arrives during the fetch skips it. If the fetch throws, the flag stays true
                    // and no retry happens.
                    if (_isEventOnSale && _eventInfoPage.RefreshedPrices == false)
                    {
                        _eventInfoPage.RefreshedPrices = true;

                        // Flattens every variant of every base product into one list of ItemIds.
                        // Duplicates are kept, so an item shared by two base products is requested
                        // twice.
                        var productIds = _eventInfoPage.BaseProducts.SelectMany(bp => bp.Variants).Select(v => v.ItemId)
                            .ToList();

                        if (productIds.Count > 0)
                        {
                            // A null result leaves all prices untouched, but PriceLoading is still
                            // cleared below.
                            var products = await ProductService!.GetProductData(productIds);

                            if (products != null)
                            {
                                foreach (var product in products)
                                {
                                    // For each returned product, this selects every variant with a
                                    // matching ItemId across all base products. For example, if
                                    // item 7 appears in two base products, both variants get
                                    // product 7's prices. A returned product whose ItemId matches
                                    // no variant updates nothing.
                                    foreach (var variant in _eventInfoPage.BaseProducts
                                                 .Where(bp => bp.Variants.Any(a => a.ItemId == product.ItemId))
                                                 .SelectMany(bp => bp.Variants).Where(a => a.ItemId == product.ItemId))
                                    {
                                        variant.UnitPriceIncVat = product.UnitPriceIncVAT;
                                        variant.GatePriceIncVat = product.GatePriceIncVat;
                                        // Every variant that received a price is given a quantity
                                        // of 1.
                                        variant.QuantityRequired = 1;
                                    }
                                }
                            }
                        }

                        // Runs whether or not prices were found, including when productIds is
                        // empty or the fetch returned null. Variants without a match therefore
                        // stop loading with their prices unchanged. Because this sits inside the
                        // first-refresh branch, an event that is not on sale never has
                        // PriceLoading cleared here.
                        foreach (var baseProduct in _eventInfoPage.BaseProducts)
                        {
                            baseProduct.Variants.ForEach(a => a.PriceLoading = false);
                        }
                    }
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderBanner(builder);

            // Breadcrumbs and the widget renderer below always render, even when no EventInfo
            // widget was found.
            builder.OpenComponent<_Breadcrumbs>(20);
            builder.AddComponentParameter(21, "PageUrl", PageUrl);
            builder.CloseComponent();

            RenderTitle(builder);
            RenderInfoBar(builder);

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "grid-container");
            // _isEventOnSale starts as true. The on-sale branch runs only once _eventInfoPage has
            // been found, and neither branch renders while it is missing.
            if (_isEventOnSale && _eventInfoPage != null)
            {
                // A null PriceTables gives null > 0, which is false, so both null and empty lists
                // fall back to the base packages.
                if (_eventInfoPage!.PriceTables?.Count > 0)
                    RenderPriceTables(builder);
                else
                    RenderBasePackages(builder);

                RenderApplySection(builder);
            }
            else if (!_isEventOnSale)
            {
                builder.AddMarkupContent(24, "<h3>The application deadline has now passed.</h3>");
                builder.AddMarkupContent(25, "<p>Please check our <a href=\"/calendar\">calendar</a> for other events to display at</p>\r\n            <br>");
            }
            builder.CloseElement();

            // Renders after the event content grid. It receives only PageUrl.
            builder.OpenComponent<_RenderWidgets>(26);
            builder.AddComponentParameter(27, "PageUrl", PageUrl);
            builder.CloseComponent();

            // Emitted last and only when a promo code exists; RenderPromoCodeModal applies the
            // same check as the link in RenderApplySection.
            RenderPromoCodeModal(builder);
        }

        private void RenderBanner(RenderTreeBuilder builder)
        {
            // The desktop image is required for any banner; the mobile image is optional.
            if (string.IsNullOrEmpty(_eventInfoPage?.MainImageBanner_Desktop))
                return;

            // Used for both alt and title. A null part concatenates as empty, so a missing second
            // part leaves a trailing space.
            var eventName = _eventInfoPage.EventNamePart1 + " " + _eventInfoPage.EventNamePart2;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "hero-image with-bottom-border");
            builder.OpenElement(2, "picture");
            // The browser uses this source for viewports up to 40em wide and falls back to the img
            // src otherwise.
            if (!string.IsNullOrEmpty(_eventInfoPage.MainImageBanner_Mobile))
            {
                builder.OpenElement(3, "source");
                builder.AddAttribute(4, "media", "(max-width: 40em)");
                builder.AddAttribute(5, "srcset", _eventInfoPage.MainImageBanner_Mobile);
                builder.CloseElement();
            }
            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "src", _eventInfoPage.MainImageBanner_Desktop);
            builder.AddAttribute(8, "alt", eventName);
            builder.AddAttribute(9, "title", eventName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "<div class=\"overlay\"></div>");
            builder.CloseElement();
        }

        private void RenderTitle(RenderTreeBuilder builder)
        {
            // The title block is skipped only when both name parts are empty. A null
            // _eventInfoPage makes both checks true, which is why the ! further down is reached
            // only with a loaded widget.
            if (string.IsNullOrEmpty(_eventInfoPage?.EventNamePart1) && string.IsNullOrEmpty(_eventInfoPage?.EventNamePart2))
                return;

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "grid-container");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "page-title");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "grid-x");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "cell small-12 large-9");
            builder.OpenElement(38, "h1");
            builder.OpenElement(39, "em");
            builder.AddContent(40, _eventInfoPage?.EventNamePart1);
            builder.CloseElement();
            builder.AddContent(41, " ");
            builder.AddContent(42, _eventInfoPage?.EventNamePart2);
            builder.CloseElement();

            if (!string.IsNullOrEmpty(_eventInfoPage!.EventDate))
            {
                builder.OpenElement(43, "h3");
                builder.AddContent(44, _eventInfoPage.EventDate);
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(_eventInfoPage.VenueFullName))
            {
                builder.OpenElement(45, "h3");
                builder.OpenElement(46, "em");
                builder.AddContent(47, _eventInfoPage.VenueFullName);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(_eventInfoPage.Html))
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "content");
                // Html is output as raw markup rather than encoded text.
                builder.AddContent(50, (MarkupString)_eventInfoPage.Html);
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(_eventInfoPage.OfficalWebsiteUrl))
            {
                builder.OpenElement(51, "a");
                builder.AddAttribute(52, "class", "button");
                builder.AddAttribute(53, "href", _eventInfoPage.OfficalWebsiteUrl);
                builder.AddAttribute(54, "target", "_blank");
                builder.AddMarkupContent(55, "<span>Official Website</span>");
                builder.CloseElement();
            }
            // Closes the left cell; the logo cell follows inside the same grid-x row.
            builder.CloseElement();

            builder.OpenElement(56, "div");
            // The logo cell carries show-for-large and large-3 classes. LogoImageUrl is not
            // checked, so the img is emitted even when it is empty.
            builder.AddAttribute(57, "class", "cell show-for-large large-3");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "icon-container");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "icon");
            builder.OpenElement(62, "img");
            builder.AddAttribute(63, "src", _eventInfoPage.LogoImageUrl);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // These three closes end the grid-x, page-title and grid-container divs opened at the
            // top of this method.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderInfoBar(RenderTreeBuilder builder)
        {
            if (_eventInfoPage == null)
                return;

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "info-bar");

            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "bkgrd-img");
            builder.OpenElement(74, "img");
            builder.AddAttribute(75, "src", _eventInfoPage!.DisplayInfoImageUrl);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "grid-container");
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "grid-x grid-margin-x");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "cell small-12");
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "text");
            // DisplayInfoText is output as raw markup. The info bar renders whenever the widget is
            // loaded, with no null or empty check on the text.
            builder.AddContent(84, (MarkupString)_eventInfoPage.DisplayInfoText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderPriceTables(RenderTreeBuilder builder)
        {
            // Each price table gets its own heading and options block, so the discount note below
            // is repeated once per table.
            foreach (var priceTable in _eventInfoPage!.PriceTables)
            {
                builder.OpenElement(100, "h3");
                builder.AddContent(101, priceTable.Title);
                builder.CloseElement();

                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "display-package-options");
                if (_eventInfoPage.AdmissionDiscountPercent > 0)
                {
                    builder.OpenElement(104, "p");
                    builder.AddAttribute(105, "class", "specical-offer");
                    // The "0" format prints the discount as a whole number, for example 12.4 shows
                    // as "12".
                    builder.AddContent(106, $"Please note: one passenger will be entitled to a {_eventInfoPage.AdmissionDiscountPercent.ToString("0")}% admission ticket discount when you purchase one of the below display vehicle packages.");
                    builder.CloseElement();
                }

                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "grid-x grid-margin-y");
                // These products come from PriceTables; the price refresh in OnParametersSetAsync
                // walks only BaseProducts.
                foreach (var product in priceTable.Products)
                {
                    RenderVariantOption(builder, product);
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void RenderBasePackages(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(130, "<h3>Display Package Options</h3>");

            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "display-package-options");
            if (_eventInfoPage!.AdmissionDiscountPercent > 0)
            {
                builder.OpenElement(133, "p");
                builder.AddAttribute(134, "class", "specical-offer");
                builder.AddContent(135, $"Please note: One passenger is also entitled to a {_eventInfoPage.AdmissionDiscountPercent.ToString("0")}% admission ticket discount while purchasing one of the below display vehicle packages.");
                builder.CloseElement();
            }

            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "grid-x grid-margin-y");
            // Variants of all base products are flattened into one grid in list order, with no
            // grouping by base product.
            foreach (var baseProduct in _eventInfoPage.BaseProducts)
            {
                foreach (var variant in baseProduct.Variants)
                {
                    RenderVariantOption(builder, variant);
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared by both the price-table and base-package layouts. It reads only the variant it is
        /// given, so it is static.
        /// </summary>
        private static void RenderVariantOption(RenderTreeBuilder builder, ProductVariantDTO variant)
        {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "cell small-12");
            builder.OpenElement(202, "div");
            builder.AddAttribute(203, "class", "option");
            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "grid-x");

            builder.OpenElement(206, "div");
            builder.AddAttribute(207, "class", "cell small-12 medium-4");
            builder.OpenElement(208, "div");
            builder.AddAttribute(209, "class", "price-container");
            builder.OpenElement(210, "p");
            builder.AddContent(211, variant.Name);
            builder.CloseElement();
            builder.OpenElement(212, "p");
            builder.AddContent(213, variant.Date);
            builder.CloseElement();
            builder.OpenElement(214, "span");
            builder.AddAttribute(215, "class", "price");
            // The whole variant object is passed, including the price and loading fields set
            // during the refresh.
            builder.OpenComponent<_VariantPrice>(216);
            builder.AddComponentParameter(217, "Variant", variant);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(218, "div");
            builder.AddAttribute(219, "class", "cell small-12 medium-8");
            builder.OpenElement(220, "div");
            builder.AddAttribute(221, "class", "included");
            builder.AddMarkupContent(222, "<strong>Included</strong>\r\n");
            // AdditionalInfo is output as raw markup after the fixed "Included" heading.
            builder.AddContent(223, (MarkupString)variant.AdditionalInfo);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderApplySection(RenderTreeBuilder builder)
        {
            // Used by both branches below, so the single-entry option shows the same icon either
            // way.
            const string singleCarIcon = "<div class=\"icon\"><i class=\"fas fa-car\"></i></div>";

            builder.AddMarkupContent(300, "<h3>How to apply</h3>");

            builder.OpenElement(301, "div");
            builder.AddAttribute(302, "class", "display-vehicle-apply-options");
            builder.OpenElement(303, "div");
            builder.AddAttribute(304, "class", "entry-buttons");
            builder.OpenElement(305, "div");
            builder.AddAttribute(306, "class", "grid-x grid-margin-x grid-margin-y");
            // When ShowOnlyIndividuals is true, only the single-entry option appears, and it has
            // no label paragraph.
            if (!_eventInfoPage!.ShowOnlyIndividuals)
            {
                RenderApplyOption(builder, "single-entry", singleCarIcon,
                    "As an individual", _eventInfoPage.NextStepUrl);
                // The option is selected by query string appended to NextStepUrl. For example,
                // "/apply" becomes "/apply?group=1", and the club-admin option gives
                // "/apply?tab=clubadmin".
                RenderApplyOption(builder, "club-entry",
                    "<div class=\"icon\"><i class=\"fas fa-car\"></i> <i class=\"fas fa-car\"></i> <i class=\"fas fa-car\"></i></div>",
                    "With a club", _eventInfoPage.NextStepUrl + "?group=1");
                RenderApplyOption(builder, "club-register",
                    "<div class=\"icon\"><i class=\"fas fa-pencil\"></i> <i class=\"fas fa-car\"></i></div>",
                    "Apply for my club", _eventInfoPage.NextStepUrl + "?tab=clubadmin");
            }
            else
            {
                RenderApplyOption(builder, "single-entry", singleCarIcon, null, _eventInfoPage.NextStepUrl);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Same check as RenderPromoCodeModal, so this link appears only when the modal it
            // opens is also rendered.
            if (!string.IsNullOrEmpty(_eventInfoPage.SeasonPassHolderPromoCode))
            {
                builder.OpenElement(307, "p");
                builder.AddMarkupContent(308, "Resident & Season pass holder please ");
                builder.OpenElement(309, "a");
                // The callback's receiver is this component, so after setting _showModal it
                // re-renders, and the modal then receives Shown as true.
                builder.AddAttribute(310, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showModal = true; }));
                builder.AddContent(311, "Click Here");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.AddMarkupContent(312, "<p>Applications will be reviewed and you will receive a response within two weeks of submission.\r\n                If you have not heard from us within this time, please email <a href=\"mailto:events@harlow-events.example\">events@harlow-events.example</a>.\r\n            </p>");
            builder.AddMarkupContent(313, "<p>Once your application has been approved, you will be notified by email. You can then purchase your chosen display package to confirm your attendance. Once payment has been made, you will instantly receive any admission tickets by email. Vehicle passes will be issued separately (via email) approximately one week prior to the event, along with detailed event instructions.</p>");
            builder.AddMarkupContent(314, "<p>Please note, approval for display is not guaranteed, and display parking areas will be allocated at the discretion of Harlow Events.</p>");
        }

        /// <summary>
        /// A null label omits the label paragraph. href is passed through as given, even if it is
        /// null.
        /// </summary>
        private static void RenderApplyOption(RenderTreeBuilder builder, string optionClass, string iconMarkup, string? label, string? href)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "cell small-12 medium-6 large-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "option " + optionClass);
            builder.AddMarkupContent(4, iconMarkup);
            if (label != null)
            {
                builder.AddMarkupContent(5, "<p><strong>" + label + "</strong></p>");
            }
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "class", "button");
            builder.AddAttribute(8, "href", href);
            builder.AddContent(9, "Apply");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderPromoCodeModal(RenderTreeBuilder builder)
        {
            // No modal is emitted without a promo code. In that case the apply section also has no
            // link to set _showModal.
            if (string.IsNullOrEmpty(_eventInfoPage?.SeasonPassHolderPromoCode))
                return;

            builder.OpenComponent<_Modal>(400);
            builder.AddComponentParameter(401, "Title", "Season Pass Holder Discount...");
            // Shown follows _showModal on each render. It is opened by the link's click and closed
            // through OnCancel.
            builder.AddComponentParameter(402, "Shown", (bool?)_showModal);
            // Clearing the flag through an EventCallback bound to this component triggers a
            // re-render, which passes Shown as false to the modal.
            builder.AddComponentParameter(403, "OnCancel", EventCallback.Factory.Create(this, () => { _showModal = false; }));
            // The fragment reads _eventInfoPage when the modal renders its content, not when this
            // callback is created.
            builder.AddAttribute(404, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(405, "<p>Once your application has been completed please enter the below code in the checkout to receive admission for your vehicle </p>");
                content.OpenElement(406, "code");
                content.AddContent(407, _eventInfoPage.SeasonPassHolderPromoCode);
                content.CloseElement();
                content.AddMarkupContent(408, "<p style=\"margin-top: 15px\">Please note you must be logged in with the same account which you bought your season / resident pass</p>");
            }));
            builder.CloseComponent();
        }
    }
}
