/*
 * Renders a multi-step shop checkout page from the CheckoutJourney widget found among the current
 * page's widgets. It shows a hero banner, the event title, a tab bar of steps, and the current
 * step's sub-page beside the basket. The current step comes from the URL's step query value.
 * Changing step fades the current sub-page out and pushes a new URL; the LocationChanged handler
 * then fetches that step's catalog page and stores it in WebsiteService.WebPage.Page.SubPage. The
 * click handlers, the navigation handler and the render code share _loadingStep, _loadingPage and
 * _fadePageIn, which drive the fade classes and block overlapping step changes. Outside the
 * browser platform only a loading placeholder is rendered in place of the journey.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Shop;
using DORRIMEX.CMS.Module.Shop.Components;
using DORRIMEX.CMS.Module.Shop.Components.Checkout;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using DORRIMEX.CMS.Shared.UI.Widgets.Shared;

namespace DORRIMEX.CMS.Module.Shop.Pages
{
    public class _Journey : ComponentBase, IDisposable
    {
        [Parameter]
        public string PageUrl { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private IStringLocalizer<_Journey> L { get; set; }

        [Inject]
        private IProductService ProductService { get; set; }

        [Inject]
        private IWebsiteService WebsiteService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ICatalogService CatalogService { get; set; }

        [Inject]
        private IWebBasketService BasketService { get; set; }


        /// <summary>
        /// Journey widget taken from the page widgets. Its Steps list is replaced by an empty list
        /// when null, so the step lookups below can always enumerate it.
        /// </summary>
        private CheckoutJourney _checkoutJourney;
        private BasketDTO _basket;
        /// <summary>
        /// Current step. It stays null until a step is resolved from the URL; while null, no tab is
        /// selected and OnClickStep ignores clicks.
        /// </summary>
        private CheckoutJourney.Step? _step = null;

        /// <summary>
        /// Starts true, so the journey renders until ProductService reports that the event is off
        /// sale.
        /// </summary>
        private bool _isEventOnSale = true;
        /// <summary>
        /// Set while a step's sub-page is being replaced. It adds the fade-out class, and it shows
        /// the loading placeholder when no sub-page widgets exist.
        /// </summary>
        private bool _loadingPage = false;
        /// <summary>
        /// Re-entry guard for OnChangeStep. It is cleared when CheckForStepChange finishes or when
        /// the requested step number is missing, and it is passed to the step buttons as Loading.
        /// </summary>
        private bool _loadingStep = false;
        private bool _fadePageIn = false;

        private bool _preRender = false;
        /// <summary>
        /// Measures the time since a step change began, so CheckForStepChange can keep the fade-out
        /// visible for at least 350 ms.
        /// </summary>
        private Stopwatch _loadingTimer = new Stopwatch();

        /// <summary>
        /// Sequence numbers are fixed per branch so Blazor's diff can match frames across renders.
        /// AddJourneyStepButtons uses seven numbers from its start value, which is why gaps follow
        /// 86, 117 and 125.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "main");
            builder.AddAttribute(1, "id", "main");
            builder.AddAttribute(2, "class", "shop-journey");

            // The hero banner is emitted only when a desktop image exists. A mobile image, when
            // present, is added as an extra source for screens up to 40em inside the same picture
            // element.
            if (!string.IsNullOrEmpty(_checkoutJourney?.MainImageBanner_Desktop))
            {
                var eventName = $"{_checkoutJourney.EventNamePart1} {_checkoutJourney.EventNamePart2}";

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "hero-image with-bottom-border");
                builder.OpenElement(5, "picture");
                if (!string.IsNullOrEmpty(_checkoutJourney.MainImageBanner_Mobile))
                {
                    builder.OpenElement(6, "source");
                    builder.AddAttribute(7, "media", "(max-width: 40em)");
                    builder.AddAttribute(8, "srcset", _checkoutJourney.MainImageBanner_Mobile);
                    builder.CloseElement();
                }
                builder.OpenElement(9, "img");
                builder.AddAttribute(10, "src", _checkoutJourney.MainImageBanner_Desktop);
                builder.AddAttribute(11, "alt", eventName);
                builder.AddAttribute(12, "title", eventName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(13, "<div class=\"overlay\"></div>");
                builder.CloseElement();
            }

            builder.OpenComponent<_Breadcrumbs>(14);
            builder.AddComponentParameter(15, "PageUrl", PageUrl);
            builder.CloseComponent();

            // The title block is shown when either half of the event name is present. The date,
            // the venue/circuit line and the logo column are each added only when their values are
            // non-empty.
            if (!string.IsNullOrEmpty(_checkoutJourney?.EventNamePart1) || !string.IsNullOrEmpty(_checkoutJourney?.EventNamePart2))
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "grid-container");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "page-title");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "grid-x");

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "cell small-12 large-9");
                builder.OpenElement(24, "h1");
                builder.OpenElement(25, "em");
                builder.AddContent(26, _checkoutJourney?.EventNamePart1);
                builder.CloseElement();
                builder.AddContent(27, " ");
                builder.AddContent(28, _checkoutJourney?.EventNamePart2);
                builder.CloseElement();
                if (!string.IsNullOrEmpty(_checkoutJourney.EventDate))
                {
                    builder.OpenElement(29, "h3");
                    builder.AddContent(30, _checkoutJourney.EventDate);
                    builder.CloseElement();
                }
                if (!string.IsNullOrEmpty(_checkoutJourney.VenueFullName) || !string.IsNullOrEmpty(_checkoutJourney.CircuitLayout))
                {
                    builder.OpenElement(31, "h3");
                    builder.OpenElement(32, "em");
                    builder.AddContent(33, _checkoutJourney.VenueFullName);
                    builder.AddContent(34, " ");
                    builder.AddContent(35, _checkoutJourney.CircuitLayout);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (!string.IsNullOrEmpty(_checkoutJourney.LogoImageUrl))
                {
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "cell show-for-large large-3");
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "icon-container");
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "icon");
                    builder.OpenElement(42, "img");
                    builder.AddAttribute(43, "src", _checkoutJourney.LogoImageUrl);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The off-sale message replaces the whole journey once IsEventOnSale has returned
            // false in OnInitializedAsync.
            if (!_isEventOnSale)
            {
                builder.AddMarkupContent(44, "<div class=\"grid-container\"><h3>Unfortunately this event is now off sale</h3>\r\n            <p>We have lots of other race events that you could attend please click our calendar below</p>\r\n            <a href=\"https://www.racecalendar.example/calendar\">Circuit Group Race Event Calendar</a></div>");
            }
            else if (!RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                // When not running on the browser platform, only the loading component is shown
                // instead of the tab bar and step content.
                builder.OpenComponent<_Loading>(45);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(46, "div");
                // More than six steps adds the "more-than-6" class. A null journey or null Steps
                // compares as false and adds nothing.
                builder.AddAttribute(47, "class", "tab-bar " + (_checkoutJourney?.Steps?.Count > 6 ? "more-than-6" : ""));
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "grid-x ");
                if (_checkoutJourney?.Steps?.Count > 0)
                {
                    foreach (var step in _checkoutJourney.Steps)
                    {
                        builder.OpenElement(50, "div");
                        builder.AddAttribute(51, "class", "cell shrink");
                        builder.OpenElement(52, "a");
                        // Tabs numbered above the current step get "disabled". For example, on
                        // step 2, step 3 is disabled while steps 1 and 2 stay clickable, which
                        // matches the check in OnClickStep.
                        builder.AddAttribute(53, "class", "item " + (_step?.Name == step.Name ? "selected" : "") + " " + (step.Number > _step?.Number ? "disabled" : ""));
                        builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickStep(step)));
                        builder.AddAttribute(55, "title", step.DisplayName);
                        // The final step shows a checkered-flag icon and its name instead of its
                        // number.
                        if (step == _checkoutJourney.Steps.Last())
                        {
                            builder.OpenElement(56, "h3");
                            builder.AddMarkupContent(57, "<i class=\"fas fa-flag-checkered\"></i>");
                            builder.OpenElement(58, "span");
                            builder.AddAttribute(59, "class", "step-name");
                            builder.AddContent(60, step.DisplayName);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(61, "h3");
                            builder.AddContent(62, step.Number);
                            builder.OpenElement(63, "span");
                            builder.AddAttribute(64, "class", "step-name");
                            builder.AddContent(65, ". ");
                            builder.AddContent(66, step.DisplayName);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "grid-container");
                // The step named "Summary" shows _Loading while authorization is pending and
                // _Login when not authorized. Otherwise it shows _Summary with the basket and a
                // back callback to the previous step number.
                if (_step?.Name == "Summary")
                {
                    builder.OpenComponent<AuthorizeView>(71);
                    builder.AddAttribute(72, "Authorizing", (RenderFragment)(authorizingBuilder =>
                    {
                        authorizingBuilder.OpenComponent<_Loading>(73);
                        authorizingBuilder.CloseComponent();
                    }));
                    builder.AddAttribute(74, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => loginBuilder =>
                    {
                        loginBuilder.OpenComponent<_Login>(75);
                        loginBuilder.CloseComponent();
                    }));
                    builder.AddAttribute(76, "Authorized", (RenderFragment<AuthenticationState>)(context => summaryBuilder =>
                    {
                        summaryBuilder.OpenComponent<_Summary>(77);
                        summaryBuilder.AddComponentParameter(78, "OnClickBack", EventCallback.Factory.Create(this, OnClickPrevStep));
                        summaryBuilder.AddComponentParameter(79, "Basket", _basket);
                        summaryBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(80, "div");
                    builder.AddAttribute(81, "class", "grid-x grid-padding-x");

                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "cell large-7 small-12");
                    // Sub-page widgets take priority. With none, the loading state shows a
                    // spinner; otherwise a "Failed to load" message appears with a refresh button
                    // that reloads the current step.
                    if (WebsiteService.WebPage.Page.SubPage?.Widgets?.Count > 0)
                    {
                        builder.OpenElement(84, "div");
                        // Both fade classes can apply. OnChangeStep clears _fadePageIn and sets
                        // _loadingPage, and CheckForStepChange reverses both after the new
                        // sub-page arrives.
                        builder.AddAttribute(85, "class", "shop-widgets " + (_loadingPage ? "fade-out" : "") + " " + (_fadePageIn ? "fade-in" : ""));
                        AddJourneyStepButtons(builder, 86);
                        builder.AddContent(94, RenderStepPage(WebsiteService.WebPage.Page.SubPage));
                        builder.CloseElement();
                    }
                    else if (_loadingPage)
                    {
                        builder.OpenComponent<_Loading>(95);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenElement(96, "p");
                        builder.AddAttribute(97, "class", "error");
                        builder.AddContent(98, (string)L["Failed to load"]);
                        builder.CloseElement();
                        builder.OpenElement(100, "a");
                        builder.AddAttribute(101, "class", "button");
                        builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickRefreshPage));
                        builder.AddMarkupContent(103, "<i class=\"fas fa-refresh\"></i>");
                        builder.OpenElement(104, "span");
                        builder.AddContent(105, (string)L["Refresh Button"]);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    builder.OpenElement(107, "div");
                    builder.AddAttribute(108, "class", "cell large-5 show-for-large");
                    builder.OpenElement(109, "div");
                    builder.AddAttribute(110, "class", "basket-container");
                    builder.OpenComponent<_Basket>(111);
                    builder.AddComponentParameter(112, "BasketDTO", _basket);
                    builder.CloseComponent();
                    // The step buttons are rendered three times: above the step content, into the
                    // "basket-button-container" section through SectionContent, and directly under
                    // the basket.
                    builder.OpenComponent<SectionContent>(114);
                    builder.AddComponentParameter(115, "SectionName", "basket-button-container");
                    builder.AddAttribute(116, "ChildContent", (RenderFragment)(sectionBuilder => AddJourneyStepButtons(sectionBuilder, 117)));
                    builder.CloseComponent();
                    AddJourneyStepButtons(builder, 125);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Adds a _JourneyStepButtons component using sequence through sequence+6, so callers must
        /// leave those seven numbers free. Step changes requested by the buttons come back through
        /// OnChangeStep with the target step number.
        /// </summary>
        private void AddJourneyStepButtons(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<_JourneyStepButtons>(sequence);
            builder.AddComponentParameter(sequence + 1, "AdmissionTicketWarning", _checkoutJourney.AdmissionTicketWarning);
            builder.AddComponentParameter(sequence + 2, "Basket", _basket);
            builder.AddComponentParameter(sequence + 3, "Page", WebsiteService.WebPage.Page.SubPage);
            builder.AddComponentParameter(sequence + 4, "Step", _step);
            builder.AddComponentParameter(sequence + 5, "Loading", _loadingStep);
            builder.AddComponentParameter(sequence + 6, "OnChangeStep", EventCallback.Factory.Create<int>(this, OnChangeStep));
            builder.CloseComponent();
        }

        /// <summary>
        /// Event subscriptions happen before the early return, so Dispose always has matching
        /// handlers to remove.
        /// </summary>
        protected override void OnInitialized()
        {
            BasketService.OnBasketUpdated += OnBasketUpdated;
            NavManager.LocationChanged += OnPageChanged;
            // Without page widgets nothing else is initialized, and OnInitializedAsync returns at
            // the same check.
            if (WebsiteService?.WebPage?.Page?.Widgets == null) { return; }


            if (WebsiteService?.WebPage.Page.Widgets.Count > 0)
            {
                _checkoutJourney = WebsiteService?.WebPage?.Page?.Widgets?.OfType<CheckoutJourney>().FirstOrDefault();
                if (_checkoutJourney != null) { _checkoutJourney.ShouldRender = false; }

                if (_checkoutJourney != null && _checkoutJourney.Steps == null)
                {
                    _checkoutJourney.Steps = new();
                }
            }

            // In the browser, when a sub-page is already present, the step is picked synchronously
            // from the URL, so the first render shows the selected tab without a fetch. Otherwise
            // _loadingPage marks the page as loading until OnInitializedAsync fetches the step.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                if (WebsiteService?.WebPage?.Page?.SubPage != null)
                {
                    var uri = new Uri(NavManager.Uri);
                    // The whole query is lowercased before parsing, so both key and value match
                    // case-insensitively. For example, "?Step=SUM" yields "sum", which matches a
                    // step named "Summary" by substring; the first step containing the value wins.
                    var stepName = HttpUtility.ParseQueryString(uri.Query.ToLower()).Get("step");

                    CheckoutJourney.Step? newStep = null;
                    if (string.IsNullOrEmpty(stepName))
                    {
                        newStep = _checkoutJourney.Steps.FirstOrDefault();
                    }
                    else
                    {
                        newStep = _checkoutJourney.Steps.FirstOrDefault(a => a.Name.ToLower().Contains(stepName));
                        if (newStep == null)
                        {
                            // An unknown step value falls back to the first step rather than
                            // leaving none selected.
                            newStep = _checkoutJourney.Steps.FirstOrDefault();
                        }
                    }

                    if (newStep != null)
                    {
                        _loadingStep = false;
                        _loadingPage = false;
                        _step = newStep;
                        _fadePageIn = true;
                    }
                }
                else
                {
                    _loadingPage = true;
                }
            }
            else
            {
                _loadingPage = true;
            }
            _preRender = true;
        }

        /// <summary>
        /// Awaits the on-sale check. It loads the step page only when no sub-page was set up during
        /// OnInitialized, then calls GetBasketExt(false).
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (WebsiteService?.WebPage?.Page?.Widgets == null) { return; }

            if(_checkoutJourney != null) { _isEventOnSale = await ProductService.IsEventOnSale(_checkoutJourney.EventId); }

            if (WebsiteService?.WebPage?.Page?.SubPage == null)
            {
                await CheckForStepChange();
            }

            await BasketService.GetBasketExt(false);
        }

        /// <summary>
        /// On the first render in the browser, the prerender flag set by OnInitialized is cleared.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
            {
                if (firstRender)
                {
                    _preRender = false;
                }
            }
        }
        /// <summary>
        /// Handler for BasketService.OnBasketUpdated. It stores the basket and re-renders so the
        /// basket, summary and step buttons receive it; the fromInitialized flag is not read.
        /// </summary>
        private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
        {
            _basket = basket;
            StateHasChanged();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Only the current or earlier steps can be chosen from the tab bar. A higher number, or no
        /// current step, returns without change.
        /// </summary>
        private void OnClickStep(CheckoutJourney.Step step)
        {
            if(_step == null || step.Number > _step.Number) { return; }
            OnChangeStep(step.Number);
        }

        private void OnClickNextStep()
        {
            OnChangeStep(_step.Number + 1);
        }

        private void OnClickPrevStep()
        {
            OnChangeStep(_step.Number - 1);
        }

        /// <summary>
        /// Re-requests the current step number, which reruns the fade-out and fetch for the same
        /// step.
        /// </summary>
        private void OnClickRefreshPage()
        {
            OnChangeStep(_step.Number);
        }

        /// <summary>
        /// Resolves a component type from the page's Template through WebsiteService and renders it
        /// with PageUrl and the page. An empty template or an unresolved type renders nothing.
        /// </summary>
        private RenderFragment RenderStepPage(DORRIMEX.CMS.Common.CatalogPage page)
        {
            return builder =>
            {
                if (!string.IsNullOrEmpty(page.Template))
                {
                    var pageType = WebsiteService.GetPageType(page.Template);

                    if (pageType != null)
                    {
                        builder.OpenComponent(0, pageType);
                        builder.AddAttribute(1, "PageUrl", PageUrl);
                        builder.AddAttribute(2, "Page", page);
                        builder.CloseComponent();
                    }
                }
            };
        }

        /// <summary>
        /// Returns if a change is already in progress, closes the side menu, and looks up the step
        /// by number. A missing number, such as 0 requested from step 1, shows a warning toast and
        /// clears the guard. Otherwise it starts the fade-out and navigates, and the actual load
        /// happens in CheckForStepChange through LocationChanged.
        /// </summary>
        private void OnChangeStep(int stepNumber)
        {
            if(_loadingStep) { return; }
            BasketService.NotifySideMenuOpen(false);

            _loadingStep = true;

            var step = _checkoutJourney.Steps.FirstOrDefault(a => a.Number == stepNumber);
            if (step == null)
            {
                _loadingStep = false;
                ToastService.ShowToast(L["Could not load Step"], ToastLevel.Warning);
                return;
            }

            _fadePageIn = false;
            _loadingPage = true;

            // Marks the start of the fade, so CheckForStepChange can pad the load to 350 ms.
            _loadingTimer.Restart();
            // Started without awaiting, so navigation proceeds at once while the 350 ms delay
            // runs.
            HideCurrentPage();

            // Navigates client-side (forceLoad false) and adds a history entry (replace false).
            // The URL change raises LocationChanged, which calls CheckForStepChange.
            NavManager.NavigateTo(NavManager.Uri.AddParameter("step", step.Name.ToLower()), false, false);
        }

        /// <summary>
        /// After the 350 ms fade-out, clears the sub-page and re-renders only if loading is still
        /// in progress. If CheckForStepChange has already reset _loadingPage, the new sub-page is
        /// left in place.
        /// </summary>
        private async Task HideCurrentPage()
        {
            await Task.Delay(350);

            if (_loadingPage)
            {
                WebsiteService.WebPage.Page.SubPage = null;

                StateHasChanged();
            }
        }
        /// <summary>
        /// Resolves the step from the URL by the same rules as OnInitialized and fetches its
        /// catalog page by domain and step Url. It then sets the step, the sub-page and the fade
        /// flags, and re-renders even when no step is found.
        /// </summary>
        private async Task CheckForStepChange()
        {
            var uri = new Uri(NavManager.Uri);
            var stepName = HttpUtility.ParseQueryString(uri.Query.ToLower()).Get("step");

            CheckoutJourney.Step? step;
            if (string.IsNullOrEmpty(stepName))
            {
                step = _checkoutJourney.Steps.FirstOrDefault();
            }
            else
            {
                step = _checkoutJourney.Steps.FirstOrDefault(a => a.Name.ToLower().Contains(stepName));
                if (step == null)
                {
                    step = _checkoutJourney.Steps.FirstOrDefault();
                }
            }

            if(step != null)
            {
                var page = await CatalogService.GetPage(WebsiteService?.WebPage.Domain, step.Url);
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser")))
                {
                    _loadingTimer.Stop();
                    // Pads the load to at least 350 ms from the timer start. For example, a fetch
                    // finishing at 120 ms waits a further 230 ms, while one at 500 ms waits
                    // nothing. On the first load the timer was never started, so elapsed is 0 and
                    // the full 350 ms is waited.
                    if (_loadingTimer.ElapsedMilliseconds < 350)
                    {
                        await Task.Delay(350 - (int)_loadingTimer.ElapsedMilliseconds);
                    }

                }

                _loadingStep = false;
                _loadingPage = false;
                _step = step;
                // A null fetch result leaves SubPage null, which renders as "Failed to load"
                // because _loadingPage is now false.
                WebsiteService.WebPage.Page.SubPage = page?.Page;
                _fadePageIn = true;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Declared async void because LocationChanged is a plain event handler. It runs on every
        /// navigation, not only on step changes.
        /// </summary>
        protected async void OnPageChanged(object sender, LocationChangedEventArgs e)
        {
            await CheckForStepChange();
        }

        /// <summary>
        /// Removes the two handlers added in OnInitialized, so the services stop calling into this
        /// component after disposal.
        /// </summary>
        public void Dispose()
        {
            NavManager.LocationChanged -= OnPageChanged;
            BasketService.OnBasketUpdated -= OnBasketUpdated;
        }
    }
}
