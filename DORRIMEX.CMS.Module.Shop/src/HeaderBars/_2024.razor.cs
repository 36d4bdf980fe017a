/*
 * Builds the shop header by hand with RenderTreeBuilder. It holds a logo, the catalog's main menu,
 * top bar links, account links, a basket summary and icon, a language selector, a mobile menu
 * toggle and a popup menu list. A few private fields (_openedMenu, _toastVisible, _openBasket,
 * _basket) drive the header's CSS classes, the loading overlay and the basket side menu, and click
 * handlers and service events change those fields and ask for a re-render. OnInitialized reads the
 * menu data and attaches four service handlers, and Dispose detaches the same four. The basket
 * side menu is not rendered in place: it is handed as SectionContent to the section named
 * "basket-side-menu", so Blazor shows it wherever a SectionOutlet with that name sits.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.DTOs.Basket;

namespace DORRIMEX.CMS.Module.Shop.HeaderBars
{
    public class _2024 : ComponentBase, IDisposable
    {
        [Inject] private IStringLocalizer<_2024> L { get; set; }
        [Inject] private IWebsiteService WebsiteService { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private TopBarIconService TopBarIconService { get; set; }
        [Inject] private IWebBasketService BasketService { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        /// <summary>
        /// Catalog main-menu entry named "MainMenu", looked up once in OnInitialized; its Id fills
        /// data-menu-id on the mobile toggle, and it is the value _openedMenu takes when the toggle
        /// opens the menu (-1 if no such entry exists).
        /// </summary>
        private MenuItem _mainMenuItem { get; set; }
        private List<MenuItem> _topBar { get; set; }
        /// <summary>
        /// Id of the opened menu as a string, where empty means closed; any non-empty value adds
        /// "menu-open" to the header, and it is set from an item's Id or LinkItemID, or from
        /// _mainMenuItem.
        /// </summary>
        private string _openedMenu { get; set; } = "";
        private bool _toastVisible { get; set; } = false;
        /// <summary>
        /// Drives the "basket-open" header class, the loading overlay's Visible parameter and the
        /// side menu's "show" class; only OnBasketSideMenuOpen and the basket branch of
        /// OnClickMainMenu change it.
        /// </summary>
        private bool _openBasket { get; set; } = false;
        /// <summary>
        /// Last basket received through OnBasketUpdated, null until the first event, so every
        /// render read of it is null-conditional and falls back to 0.
        /// </summary>
        private BasketDTO _basket;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each lookup is null-conditional, so a page with no catalog still renders the header
            // shell, with no menu items, no account links and a null image source and title.
            var catalog = WebsiteService?.WebPage?.Catalog;
            var mainMenu = catalog?.MainMenu;
            var accountUrl = catalog?.MenuOptions?.AccountUrl;

            builder.OpenElement(0, "header");
            // The three optional classes are joined with spaces whether or not they are set, e.g.
            // menu open and basket open gives "menu-open  basket-open", and nothing open gives two
            // spaces.
            builder.AddAttribute(1, "class", (!string.IsNullOrEmpty(_openedMenu) ? "menu-open" : "") + " " + (_toastVisible ? "toast-visible" : "") + " " + (_openBasket ? "basket-open" : ""));
            builder.OpenElement(2, "nav");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "logo");
            builder.OpenElement(5, "a");
            builder.AddAttribute(6, "href", "/");
            builder.AddAttribute(7, "class", "logo");
            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "src", catalog?.MenuOptions?.ImageUrl);
            builder.AddAttribute(10, "title", catalog?.MenuOptions?.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // The sequence numbers are fixed per position in the source, and Blazor's diff matches
            // frames between renders by them, so each loop reuses the same numbers on every pass
            // and each new position needs its own unique number.
            builder.AddMarkupContent(11, "\r\n        ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "grid-x v-align-text");
            builder.AddMarkupContent(14, "<div class=\"cell shrink\"></div>\r\n            <div class=\"cell auto hide-for-large\"></div>\r\n            ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "cell auto text-right show-for-large");
            if (mainMenu?.Count > 0)
            {
                builder.OpenElement(17, "ul");
                builder.AddAttribute(18, "class", "menu-on-screen show-for-large");
                foreach (var menuItem in mainMenu)
                {
                    // The item named "MainMenu" is the mobile menu anchor held in _mainMenuItem,
                    // not a link, so it is skipped on the large-screen bar. The popup list further
                    // down skips it too, with any other item that has no Url to go to.
                    if (menuItem.Name == "MainMenu")
                    {
                        continue;
                    }

                    builder.OpenElement(19, "li");
                    builder.AddAttribute(20, "class", "menu-item v-align-text show-for-large");
                    // An item with no Url acts as a menu opener instead of a link: clicking it
                    // stores LinkItemID if given, else the item's Id, e.g. Id 12 with no
                    // LinkItemID sets _openedMenu to "12".
                    if (string.IsNullOrEmpty(menuItem.Url))
                    {
                        // itemId is declared inside the loop body, so each onclick lambda captures
                        // its own value, not the last item's.
                        string itemId = menuItem.Id.ToString();
                        if (!string.IsNullOrEmpty(menuItem.LinkItemID))
                        {
                            itemId = menuItem.LinkItemID;
                        }
                        builder.OpenElement(21, "a");
                        builder.AddAttribute(22, "class", "menu-a");
                        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _openedMenu = itemId; }));
                        builder.OpenElement(24, "span");
                        builder.AddContent(25, menuItem.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(26, "a");
                        builder.AddAttribute(27, "class", "menu-a");
                        builder.AddAttribute(28, "href", menuItem.Url);
                        // Without NewWindow the target is an empty string, which keeps the link in
                        // the same tab.
                        builder.AddAttribute(29, "target", menuItem.NewWindow ? "_blank" : "");
                        builder.OpenElement(30, "span");
                        builder.AddContent(31, menuItem.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            // _topBar is taken once in OnInitialized, while mainMenu is read again on every
            // render.
            if (_topBar?.Count > 0)
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "cell shrink show-for-large");
                builder.OpenElement(34, "ul");
                builder.AddAttribute(35, "class", "menu-on-screen top-bar");
                foreach (var topBarItem in _topBar)
                {
                    builder.OpenElement(36, "li");
                    builder.AddAttribute(37, "class", "menu-item");
                    builder.OpenElement(38, "a");
                    builder.AddAttribute(39, "href", topBarItem.Url);
                    // Top bar links always open in a new tab, with no per-item setting.
                    builder.AddAttribute(40, "target", "_blank");
                    builder.AddContent(41, topBarItem.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Small-screen account icon; the same accountUrl also drives the large-screen text and
            // icon further down, so both show or hide together.
            if (!string.IsNullOrEmpty(accountUrl))
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "cell shrink hide-for-large");
                builder.OpenElement(44, "a");
                builder.AddAttribute(45, "class", "icon menu-a dont-rotate");
                builder.AddAttribute(46, "href", accountUrl);
                builder.AddAttribute(47, "title", "Login / Register");
                builder.AddMarkupContent(48, "<i class=\"fal fa-user\"></i>\r\n                        ");
                builder.AddMarkupContent(49, "<span class=\"user\">My Account</span>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "cell shrink hide-for-large");
            // A BasketIcon set on TopBarIconService replaces the built-in basket link completely,
            // here and in the large-screen block; OnRefresh re-renders when the service raises its
            // event.
            if (TopBarIconService.BasketIcon == null)
            {
                builder.OpenElement(52, "a");
                builder.AddAttribute(53, "class", "icon menu-a");
                builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpenBasket));
                builder.OpenElement(55, "i");
                // Solid "fas" icon when the basket holds at least one item, light "fal" otherwise,
                // including when _basket is null, because null > 0 is false.
                builder.AddAttribute(56, "class", (_basket?.TotalItems > 0 ? "fas" : "fal") + " fa-basket-shopping");
                builder.CloseElement();
                builder.AddMarkupContent(57, "\r\n                        ");
                builder.OpenElement(58, "span");
                builder.AddContent(59, _basket?.TotalItems ?? 0);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(60, TopBarIconService.BasketIcon);
            }
            builder.CloseElement();
            builder.AddMarkupContent(61, "\r\n            ");

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "cell shrink");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "container");
            builder.OpenComponent<_LanguageSelector>(66);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(67, "\r\n            ");

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "cell shrink hide-for-large");
            builder.OpenElement(70, "a");
            builder.AddAttribute(71, "class", "menu menu-a");
            // The mobile toggle goes through OnClickMainMenu, which closes the open layer first
            // and only opens the menu when nothing else is open.
            builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickMainMenu));
            builder.AddAttribute(73, "data-menu-id", _mainMenuItem?.Id);
            builder.AddMarkupContent(74, "<div class=\"menu-icon\"><span></span>\r\n                        <span></span>\r\n                        <span></span>\r\n                        <span></span></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(75, "\r\n        ");

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "grid-x grid-margin-x v-align-text");
            builder.AddMarkupContent(78, "<div class=\"cell auto\"></div>");
            if (!string.IsNullOrEmpty(accountUrl))
            {
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "cell shrink show-for-large");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "container");
                builder.OpenElement(83, "a");
                builder.AddAttribute(84, "class", "my-account-text");
                builder.AddAttribute(85, "href", accountUrl);
                builder.AddAttribute(86, "title", "My Account");
                builder.OpenElement(87, "span");
                builder.AddContent(88, L["My Account"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(89, "\r\n                        ");
                builder.OpenElement(90, "a");
                builder.AddAttribute(91, "class", "my-account-icon");
                builder.AddAttribute(92, "href", accountUrl);
                builder.AddAttribute(93, "title", "My Account");
                builder.AddMarkupContent(94, "<i class=\"fas fa-user\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "cell shrink show-for-large");
            if (TopBarIconService.BasketIcon == null)
            {
                // Totals are read into locals once, so the item count and the price below come
                // from the same basket.
                int? totalItems = _basket?.TotalItems;
                decimal? totalPrice = _basket?.TotalPrice;
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "container");
                builder.OpenElement(99, "a");
                builder.AddAttribute(100, "class", "basket-text show-for-large");
                builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpenBasket));
                builder.OpenElement(102, "span");
                builder.AddContent(103, L["View Your Basket"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(104, "\r\n                            <div class=\"bar\"></div>\r\n                            ");
                builder.OpenElement(105, "span");
                builder.AddContent(106, totalItems ?? 0);
                builder.AddContent(107, " item");
                // The "s" is only added above 1, e.g. 1 gives "1 item" and 3 gives "3 items".
                builder.AddContent(108, _basket?.TotalItems > 1 ? "s" : "");
                builder.CloseElement();
                builder.AddMarkupContent(109, "\r\n                            <div class=\"bar\"></div>\r\n                            ");
                builder.OpenElement(110, "span");
                // Before the first basket update the price falls back to 0m and the currency code
                // passed is null.
                builder.AddContent(111, CurrencyFormatter.ToFormattedCurrencyString(totalPrice ?? 0m, _basket?.CurrencyCode, 0));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(112, "\r\n                        ");
                builder.OpenElement(113, "a");
                builder.AddAttribute(114, "class", "basket-icon");
                builder.AddAttribute(115, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpenBasket));
                builder.OpenElement(116, "i");
                builder.AddAttribute(117, "class", (_basket?.TotalItems > 0 ? "fas" : "fal") + " fa-basket-shopping");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(118, TopBarIconService.BasketIcon);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(119, "\r\n\r\n    ");

            // Popup list for the menu; items are opened through OnClickMenuItem, not through an
            // href.
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "id", "menu-popup");
            builder.AddAttribute(122, "class", "menu-popup-overlay");
            if (mainMenu?.Count > 0)
            {
                builder.OpenElement(123, "ul");
                foreach (var item in mainMenu)
                {
                    if (string.IsNullOrEmpty(item.Url))
                    {
                        continue;
                    }

                    builder.OpenElement(124, "li");
                    builder.OpenElement(125, "a");
                    // The foreach variable is scoped to each pass, so each closure gets its own
                    // item; the click closes the menu and honours NewWindow.
                    builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickMenuItem(item)));
                    builder.AddContent(127, item.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // _Version is rendered inside the overlay whether or not any menu items exist.
            builder.OpenComponent<_Version>(128);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(129, "\r\n\r\n");

            // The full-screen overlay is shown exactly while the basket side menu is open.
            builder.OpenComponent<_FullScreenLoadingOverlay>(130);
            builder.AddComponentParameter(131, "Visible", _openBasket);
            builder.CloseComponent();
            builder.AddMarkupContent(132, "\r\n\r\n");

            // The fragment has its own builder, so its sequence numbers start fresh at 136. It
            // reads _openBasket and _basket when the section outlet renders it, not when it is
            // created here.
            RenderFragment basketSideMenu = sideMenuBuilder =>
            {
                sideMenuBuilder.OpenElement(136, "aside");
                sideMenuBuilder.AddAttribute(137, "class", "basket-side-menu " + (_openBasket ? "show" : ""));
                sideMenuBuilder.OpenElement(138, "a");
                sideMenuBuilder.AddAttribute(139, "class", "close-button");
                // The close button calls the same toggle as the basket links; since the menu is
                // open at that point, the toggle closes it.
                sideMenuBuilder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpenBasket));
                sideMenuBuilder.AddMarkupContent(141, "<i class=\"fas fa-times\"></i>");
                sideMenuBuilder.CloseElement();
                sideMenuBuilder.AddMarkupContent(142, "\r\n        ");
                sideMenuBuilder.OpenComponent<_Basket>(143);
                sideMenuBuilder.AddComponentParameter(144, "Popup", true);
                sideMenuBuilder.AddComponentParameter(145, "ShowTotal", false);
                // Passes the current _basket, which is null until the first OnBasketUpdated.
                sideMenuBuilder.AddComponentParameter(146, "BasketDTO", _basket);
                sideMenuBuilder.CloseComponent();
                sideMenuBuilder.CloseElement();
            };

            // SectionContent hands the side menu to the outlet named "basket-side-menu", so it
            // renders outside this header's markup.
            builder.OpenComponent<SectionContent>(133);
            builder.AddComponentParameter(134, "SectionName", "basket-side-menu");
            builder.AddAttribute(135, "ChildContent", basketSideMenu);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // The MainMenu entry is resolved once; later catalog changes do not update it.
            _mainMenuItem = WebsiteService?.WebPage?.Catalog?.MainMenu?.FirstOrDefault(a => a.Name == "MainMenu");
            _topBar = WebsiteService?.WebPage?.Catalog?.TopBar;

            // Dispose detaches these same four handlers; left attached, the services would keep
            // this component referenced and keep calling its handlers after it is removed.
            BasketService.OnBasketUpdated += OnBasketUpdated;
            BasketService.OnBasketSideMenuOpen += OnBasketSideMenuOpen;
            TopBarIconService.OnRefresh += OnRefresh;
            ToastService.OnToastShow += OnToastShow;
        }

        /// <summary>
        /// fromInitialized is ignored here: every update stores the basket and re-renders, and a
        /// completed Task is returned since nothing is awaited.
        /// </summary>
        private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
        {
            _basket = basket;
            StateHasChanged();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Closes one layer per tap, in this order: a visible toast (which also clears the menu),
        /// then an open basket, then an open menu; only when none is open does it open the main
        /// menu. The EventCallback then re-renders the component after the handler finishes.
        /// </summary>
        private async Task OnClickMainMenu()
        {
            if (_toastVisible)
            {
                ToastService.HideNow();
                _openedMenu = "";
            }
            else if (_openBasket)
            {
                _openBasket = false;
                // This closes the basket directly, not through OnBasketSideMenuOpen, so no basket
                // fetch happens, but the same AddBodyClass call receives the new false state.
                await JsRuntime.InvokeVoidAsync("AddBodyClass", _openBasket, "modal-opened");
            }
            else if (!string.IsNullOrEmpty(_openedMenu))
            {
                _openedMenu = "";
            }
            else
            {
                _openedMenu = (_mainMenuItem?.Id ?? -1).ToString();
            }
        }

        /// <summary>
        /// Only re-renders, so a changed TopBarIconService.BasketIcon shows up.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            StateHasChanged();
        }

        /// <summary>
        /// The flag adds "toast-visible" to the header and makes the next mobile-toggle tap hide
        /// the toast.
        /// </summary>
        private void OnToastShow(object sender, bool visible)
        {
            _toastVisible = visible;
            StateHasChanged();
        }

        /// <summary>
        /// Toggle: passes the opposite of the current state, with a null sender.
        /// </summary>
        private async Task OnClickOpenBasket()
        {
            await OnBasketSideMenuOpen(null, !_openBasket);
        }

        /// <summary>
        /// Shared by the basket click toggle and the service's OnBasketSideMenuOpen event, so other
        /// code can open or close the side menu. Opening first clears _openedMenu so the menu and
        /// basket are not both open, then calls GetBasketExt(false); closing skips the fetch. Both
        /// paths pass the new state to AddBodyClass and then re-render.
        /// </summary>
        private async Task OnBasketSideMenuOpen(object sender, bool open)
        {
            _openBasket = open;
            if (_openBasket)
            {
                _openedMenu = "";
                await BasketService.GetBasketExt(false);
            }
            await JsRuntime.InvokeVoidAsync("AddBodyClass", _openBasket, "modal-opened");
            StateHasChanged();
        }

        /// <summary>
        /// Closes the menu before leaving the page.
        /// </summary>
        private async Task OnClickMenuItem(MenuItem menuItem)
        {
            _openedMenu = "";
            if (menuItem.NewWindow)
            {
                await JsRuntime.InvokeVoidAsync("window.open", menuItem.Url, "_blank");
            }
            else
            {
                // The second argument is forceLoad, which is false on this branch, so navigation
                // stays within the app.
                NavManager.NavigateTo(menuItem.Url, menuItem.NewWindow);
            }
            StateHasChanged();
        }

        public void Dispose()
        {
            BasketService.OnBasketUpdated -= OnBasketUpdated;
            BasketService.OnBasketSideMenuOpen -= OnBasketSideMenuOpen;
            TopBarIconService.OnRefresh -= OnRefresh;
            ToastService.OnToastShow -= OnToastShow;
        }
    }
}
