/*
 * Renders the site header by building the Blazor render tree by hand. The header holds the logo,
 * top-level menu links, a basket icon, optional account and weather links, a language selector and
 * a menu toggle, followed by a popup overlay of sub-menus and a side basket panel. Three private
 * fields (_openedMenu, _toastVisible, _openBasket) set the CSS classes that show or hide these
 * parts, and the click handlers change them so the next render reflects the new state.
 * OnInitialized finds the item named "MainMenu" and subscribes to basket, top-bar icon and toast
 * service events, and Dispose detaches those same four handlers. _basket is set only by the
 * OnBasketUpdated event.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Helpers;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DORRIMEX.CMS.Shared.UI.HeaderBars;

/// <summary>
/// Implements IDisposable so that, when Blazor disposes the component, the services stop holding
/// references to its event handlers.
/// </summary>
public class Circuit_2021 : ComponentBase, IDisposable
{
    #region Properties
    [Inject] private IWebsiteService WebsiteService { get; set; } = null!;
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private TopBarIconService TopBarIconService { get; set; } = null!;
    [Inject] private IWebBasketService BasketService { get; set; } = null!;
    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;

    /// <summary>
    /// Extra CSS classes from the parent, appended last to the header's class list.
    /// </summary>
    [Parameter] public string? Class { get; set; }
    #endregion Properties
    #region Member variables
    /// <summary>
    /// Set once in OnInitialized and not refreshed afterwards. It is skipped in the top-level link
    /// row, its Id opens it from the menu toggle, and every other sub-menu's back button returns to
    /// it.
    /// </summary>
    private MenuItem? _mainMenuItem { get; set; }
    private BasketDTO? _basket;

    /// <summary>
    /// Id string of the sub-menu that is open; an empty string means none is open. The popup
    /// compares it with each menu's Id.ToString() to decide which sub-menu gets the "open" class.
    /// </summary>
    private string _openedMenu { get; set; } = "";
    private bool _toastVisible { get; set; }
    private bool _openBasket { get; set; }
    #endregion Member variables
    #region Methods - Protected
    /// <summary>
    /// Sequence numbers are fixed literals tied to each source position, so Blazor's diff can match
    /// frames between renders. Items inside a loop reuse the same numbers on every iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "id", "header");
        // Example: _openedMenu is "12", no toast is showing, the basket is open and Class is
        // "dark". The value becomes "menu-open  basket-open dark", with the empty toast slot
        // leaving a double space.
        builder.AddAttribute(2, "class", $"{(!string.IsNullOrEmpty(_openedMenu) ? "menu-open" : "")} {(_toastVisible ? "toast-visible" : "")} {(_openBasket ? "basket-open" : "")} {Class}");
        builder.OpenElement(3, "nav");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-x v-align-text");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "cell shrink");
        builder.OpenElement(8, "a");
        builder.AddAttribute(9, "href", "/");
        builder.AddAttribute(10, "class", "logo");
        builder.OpenElement(11, "img");
        builder.AddAttribute(12, "src", WebsiteService?.WebPage?.Catalog?.MenuOptions?.ImageUrl);
        builder.AddAttribute(13, "title", WebsiteService?.WebPage?.Catalog?.MenuOptions?.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n            <div class=\"cell auto hide-for-large\"></div>\r\n            ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "cell auto text-right show-for-large");
        // The null-conditional chain makes a missing page, catalog or menu compare as false, so
        // this cell is left empty.
        if (WebsiteService?.WebPage?.Catalog?.MainMenu?.Count > 0)
        {
            builder.OpenElement(17, "ul");
            builder.AddAttribute(18, "class", "menu-on-screen show-for-large");
            foreach (MenuItem item in WebsiteService.WebPage.Catalog.MainMenu)
            {
                // The main menu item is reached through the toggle button, not through this row.
                if (item.Name == "MainMenu")
                    continue;

                builder.OpenElement(19, "li");
                builder.AddAttribute(20, "class", "menu-item v-align-text show-for-large");
                // An item without a Url becomes a dropdown trigger. It opens the sub-menu whose Id
                // matches LinkItemID if one is given, otherwise its own Id. Example: item Id 5
                // with LinkItemID "9" sets _openedMenu to "9", and the popup then opens the menu
                // with Id 9.
                if (string.IsNullOrEmpty(item.Url))
                {
                    string itemID = item.Id.ToString();
                    if (!string.IsNullOrEmpty(item.LinkItemID))
                    {
                        itemID = item.LinkItemID;
                    }
                    builder.OpenElement(21, "a");
                    builder.AddAttribute(22, "class", "menu-a");
                    // Each iteration captures its own itemID. Because the callback is created with
                    // this as receiver, Blazor re-renders after the handler runs.
                    builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _openedMenu = itemID; }));
                    builder.OpenElement(24, "span");
                    builder.AddContent(25, item.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(26, "\r\n                                            <i class=\"fas fa-caret-down\"></i>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(27, "a");
                    builder.AddAttribute(28, "class", "menu-a");
                    builder.AddAttribute(29, "href", item.Url);
                    // Gives an empty target when NewWindow is false.
                    builder.AddAttribute(30, "target", item.NewWindow ? "_blank" : "");
                    builder.OpenElement(31, "span");
                    builder.AddContent(32, item.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(33, "\r\n                                            <i class=\"fas fa-caret-down\"></i>");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n            ");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "cell shrink");
        // With no custom icon the default basket link is built here. Otherwise the service's
        // BasketIcon is rendered in its place, and OnRefresh re-renders when that service raises
        // its event.
        if (TopBarIconService.BasketIcon == null)
        {
            builder.OpenElement(37, "a");
            builder.AddAttribute(38, "class", "icon menu-a");
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpenBasket));
            builder.OpenElement(40, "i");
            // Uses the solid style when the basket has items and the light style when the count is
            // zero or no basket has arrived yet.
            builder.AddAttribute(41, "class", (_basket?.TotalItems > 0 ? "fas" : "fal") + " fa-basket-shopping");
            builder.CloseElement();
            builder.AddMarkupContent(42, "\r\n                        ");
            builder.OpenElement(43, "span");
            builder.AddContent(44, _basket?.TotalItems ?? 0);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(45, TopBarIconService.BasketIcon);
        }
        builder.CloseElement();

        // The account link appears only when an AccountUrl is set.
        if (!string.IsNullOrEmpty(WebsiteService?.WebPage?.Catalog?.MenuOptions?.AccountUrl))
        {
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "cell shrink");
            builder.OpenElement(48, "a");
            builder.AddAttribute(49, "class", "icon menu-a dont-rotate");
            builder.AddAttribute(50, "href", WebsiteService?.WebPage.Catalog.MenuOptions.AccountUrl);
            builder.AddAttribute(51, "title", "Login / Register");
            builder.AddMarkupContent(52, "<i class=\"fal fa-user\"></i>\r\n                        ");
            builder.AddMarkupContent(53, "<span class=\"user\">My Account</span>");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Comparing with false means missing menu options (null) also hide the weather. It is
        // shown only when HideWeather is explicitly false.
        if (WebsiteService?.WebPage?.Catalog?.MenuOptions?.HideWeather == false)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "cell shrink");
            builder.OpenElement(56, "a");
            builder.AddAttribute(57, "class", "icon menu-a");
            builder.AddAttribute(58, "title", "Current Weather");
            builder.OpenElement(59, "i");
            builder.AddAttribute(60, "id", "weather-icon");
            builder.AddAttribute(61, "class", "fal ");
            // This component renders the weather icon and temperature span empty, carrying the
            // postcode as a data attribute, and never fills them itself.
            builder.AddAttribute(62, "data-postcode", WebsiteService?.WebPage?.Catalog?.MenuOptions?.Postcode);
            builder.CloseElement();
            builder.AddMarkupContent(63, "\r\n                        <span id=\"weather-temp\"></span>");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "cell shrink");
        builder.OpenComponent<_LanguageSelector>(66);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(67, "\r\n            ");

        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "cell shrink");
        builder.OpenElement(70, "a");
        builder.AddAttribute(71, "class", "menu menu-a");
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickMainMenu));
        // When no main menu item was found this is null.
        builder.AddAttribute(73, "data-menu-id", _mainMenuItem?.Id);
        builder.AddMarkupContent(74, "<div class=\"menu-icon\"><span></span>\r\n                        <span></span>\r\n                        <span></span>\r\n                        <span></span></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n\r\n    ");

        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "id", "menu-popup");
        builder.AddAttribute(78, "class", "menu-popup-overlay");
        // Unlike the link row, this loop includes the "MainMenu" item, so the toggle button has a
        // sub-menu to open.
        if (WebsiteService?.WebPage?.Catalog?.MainMenu?.Count > 0)
        {
            foreach (MenuItem menu in WebsiteService.WebPage.Catalog.MainMenu)
            {
                builder.OpenElement(79, "div");
                // The "open" class goes only on the menu whose Id string equals _openedMenu.
                builder.AddAttribute(80, "class", "sub-menu " + menu.Classes + " " + (_openedMenu == menu.Id.ToString() ? "open" : ""));
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "grid-x");
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "cell small-12 large-9");

                // Reference comparison: only the exact item found in OnInitialized skips the
                // back-button title bar.
                if (menu != _mainMenuItem)
                {
                    builder.OpenElement(85, "div");
                    builder.AddAttribute(86, "class", "mobile-title hide-for-large");
                    builder.OpenElement(87, "a");
                    builder.AddAttribute(88, "class", "btn-back");
                    // A plain string attribute, so this runs as inline browser script and does not
                    // go through Blazor. _openedMenu is not changed by it.
                    builder.AddAttribute(89, "onclick", $"MENU.open(null, {_mainMenuItem?.Id}, false)");
                    builder.AddMarkupContent(90, "<i class=\"fas fa-caret-left\"></i>\r\n                                        ");
                    builder.OpenElement(91, "span");
                    builder.AddContent(92, menu.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "sub-menus");
                // The outer div, the grid and the column are opened before this check, so they are
                // closed below even when a menu has no sub-items.
                if (menu?.SubItems?.Count > 0)
                {
                    foreach (MenuItem subMenu in menu.SubItems)
                    {
                        builder.OpenElement(95, "div");
                        builder.AddAttribute(96, "class", "menu " + subMenu.Classes);
                        builder.OpenElement(97, "div");
                        builder.AddAttribute(98, "class", "widget-header");
                        builder.OpenElement(99, "div");
                        builder.AddAttribute(100, "class", "grid-x");
                        builder.OpenElement(101, "div");
                        builder.AddAttribute(102, "class", "cell auto text");
                        builder.OpenElement(103, "h5");
                        builder.AddContent(104, subMenu.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(105, "\r\n                                                    ");
                        builder.AddMarkupContent(106, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(107, "\r\n                                            ");

                        builder.OpenElement(108, "ul");
                        // A "drilldown" sub-menu leaves this list empty and is built as a nested
                        // tree further down. Any other class lists its items here.
                        if (subMenu.Classes != "drilldown")
                        {
                            foreach (MenuItem menuItem in subMenu.SubItems)
                            {
                                builder.OpenElement(109, "li");
                                // An item without LinkItemID navigates through OnClickMenuItem. An
                                // item with one calls the script function to open the linked menu
                                // instead.
                                if (string.IsNullOrEmpty(menuItem.LinkItemID))
                                {
                                    builder.OpenElement(110, "a");
                                    // The foreach variable is fresh on each iteration, so each
                                    // callback keeps its own menuItem.
                                    builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickMenuItem(menuItem)));
                                    builder.AddContent(112, menuItem.Name);
                                    builder.CloseElement();
                                }
                                else
                                {
                                    builder.OpenElement(113, "a");
                                    builder.AddAttribute(114, "onclick", "MENU.open(null, " + menuItem.LinkItemID + ", false, true)");
                                    builder.AddContent(115, menuItem.Name);
                                    builder.AddMarkupContent(116, "\r\n                                                                    <i class=\"fas fa-caret-right\"></i>");
                                    builder.CloseElement();
                                }
                                builder.CloseElement();
                            }
                        }
                        builder.CloseElement();

                        // Social links appear only in the "socials" sub-menu of the menu whose
                        // classes are exactly "main". Each social entry's Name is used as the
                        // icon's CSS class.
                        if (menu.Classes == "main" && subMenu.Classes == "socials")
                        {
                            builder.OpenElement(117, "div");
                            builder.AddAttribute(118, "class", "socials");
                            if (WebsiteService?.WebPage?.Catalog?.Socials?.Count > 0)
                            {
                                foreach (MenuItem social in WebsiteService.WebPage.Catalog.Socials)
                                {
                                    builder.OpenElement(119, "a");
                                    builder.AddAttribute(120, "href", social.Url);
                                    builder.AddAttribute(121, "target", "_blank");
                                    builder.AddAttribute(122, "rel", "noopener");
                                    builder.OpenElement(123, "i");
                                    builder.AddAttribute(124, "class", social.Name);
                                    builder.CloseElement();
                                    builder.CloseElement();
                                }
                            }
                            builder.CloseElement();
                        }

                        // Builds at most three nested levels (level1 to level3). Sub-items below
                        // level3 are not rendered.
                        if (subMenu.Classes == "drilldown")
                        {
                            builder.OpenElement(125, "ul");
                            builder.AddAttribute(126, "class", "vertical menu drilldown");
                            // Adds data-drilldown as a bare attribute with no value.
                            builder.AddAttribute(127, "data-drilldown");
                            foreach (MenuItem level1 in subMenu.SubItems)
                            {
                                builder.OpenElement(128, "li");
                                builder.OpenElement(129, "a");
                                builder.AddAttribute(130, "href", level1.Url);
                                builder.AddAttribute(131, "target", level1.NewWindow ? "_blank" : "");
                                builder.AddContent(132, level1.Name);
                                builder.CloseElement();
                                if (level1.SubItems?.Count > 0)
                                {
                                    builder.OpenElement(133, "ul");
                                    builder.AddAttribute(134, "class", "menu vertical nested");
                                    foreach (MenuItem level2 in level1.SubItems)
                                    {
                                        builder.OpenElement(135, "li");
                                        builder.OpenElement(136, "a");
                                        builder.AddAttribute(137, "href", level2.Url);
                                        builder.AddAttribute(138, "target", level2.NewWindow ? "_blank" : "");
                                        builder.AddContent(139, level2.Name);
                                        builder.CloseElement();
                                        if (level2.SubItems?.Count > 0)
                                        {
                                            builder.OpenElement(140, "ul");
                                            builder.AddAttribute(141, "class", "menu vertical nested");
                                            foreach (MenuItem level3 in level2.SubItems)
                                            {
                                                builder.OpenElement(142, "li");
                                                builder.OpenElement(143, "a");
                                                builder.AddAttribute(144, "href", level3.Url);
                                                builder.AddAttribute(145, "target", level3.NewWindow ? "_blank" : "");
                                                builder.AddContent(146, level3.Name);
                                                builder.CloseElement();
                                                builder.CloseElement();
                                            }
                                            builder.CloseElement();
                                        }
                                        builder.CloseElement();
                                    }
                                    builder.CloseElement();
                                }
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        // The version component sits inside the popup overlay, after all sub-menus.
        builder.OpenComponent<_Version>(147);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(148, "\r\n\r\n");

        builder.OpenComponent<_FullScreenLoadingOverlay>(149);
        // The full-screen overlay is shown exactly while the basket panel is open.
        builder.AddComponentParameter(150, "Visible", _openBasket);
        builder.CloseComponent();
        builder.AddMarkupContent(151, "\r\n\r\n");

        builder.OpenElement(152, "aside");
        // The basket component gets the current _basket, which stays null until the first
        // OnBasketUpdated event.
        builder.AddAttribute(153, "class", "basket-side-menu " + (_openBasket ? "show" : ""));
        builder.OpenComponent<_Basket>(154);
        builder.AddComponentParameter(155, "Popup", true);
        builder.AddComponentParameter(156, "BasketDTO", _basket);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // FirstOrDefault gives null when no item is named "MainMenu". In that case the toggle
        // button falls back to "-1" and back buttons get an empty id.
        _mainMenuItem = WebsiteService?.WebPage?.Catalog?.MainMenu?.FirstOrDefault(a => a.Name == "MainMenu");

        // Each subscription here has a matching removal in Dispose; a handler added in one must be
        // removed in the other.
        BasketService.OnBasketUpdated += OnBasketUpdated;
        BasketService.OnBasketSideMenuOpen += OnBasketSideMenuOpen;
        TopBarIconService.OnRefresh += OnRefresh;
        ToastService.OnToastShow += OnToastShow;
    }
    #endregion Methods - Protected
    #region Methods - Private
    /// <summary>
    /// Stores the pushed basket and re-renders, since the call comes from the service and not from
    /// a UI event. fromInitialized is not used.
    /// </summary>
    private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        _basket = basket;
        StateHasChanged();
        // Returns an already completed task, because the handler has nothing to await.
        return Task.FromResult(0);
    }

    /// <summary>
    /// Each click does one thing, checked in this order. A visible toast is hidden and the menu
    /// cleared. Otherwise an open basket is closed. Otherwise the open menu is toggled.
    /// </summary>
    private async Task OnClickMainMenu()
    {
        if (_toastVisible)
        {
            ToastService.HideNow();
            _openedMenu = "";
            return;
        }

        if (_openBasket)
        {
            _openBasket = false;
            // Passes the new closed state (false) so the script can update the body's
            // "modal-opened" class.
            await JsRuntime.InvokeVoidAsync("AddBodyClass", _openBasket, "modal-opened");
            return;
        }

        if (!string.IsNullOrEmpty(_openedMenu))
        {
            _openedMenu = "";
        }
        else
        {
            // Opens the main menu. Without one, "-1" opens nothing unless some menu's Id is -1.
            _openedMenu = _mainMenuItem?.Id.ToString() ?? "-1";
        }
    }

    /// <summary>
    /// Re-renders so that a changed BasketIcon from TopBarIconService shows up.
    /// </summary>
    private void OnRefresh(object? sender, EventArgs args)
    {
        StateHasChanged();
    }

    /// <summary>
    /// The visible flag adds or removes the header's "toast-visible" class on the next render.
    /// </summary>
    private void OnToastShow(object? sender, bool visible)
    {
        _toastVisible = visible;
        StateHasChanged();
    }

    /// <summary>
    /// Toggles: passes the opposite of the current state to the shared open/close routine.
    /// </summary>
    private async Task OnClickOpenBasket()
    {
        await OnBasketSideMenuOpen(null, !_openBasket);
    }
    #region By calling method
    /// <summary>
    /// Serves both as the service's side-menu event handler and as the basket icon's click path.
    /// Opening closes any open sub-menu and asks the basket service to load the basket, with false
    /// as the argument, before the body class is updated.
    /// </summary>
    private async Task OnBasketSideMenuOpen(object? sender, bool open)
    {
        _openBasket = open;

        if (_openBasket)
        {
            _openedMenu = "";
            await BasketService.GetBasketExt(false);
        }

        await JsRuntime.InvokeVoidAsync("AddBodyClass", _openBasket, "modal-opened");
        // Called explicitly because the event path does not go through a Blazor UI callback, so no
        // automatic re-render follows.
        StateHasChanged();
    }

    /// <summary>
    /// Clears the open menu first, so the popup closes whichever way the item navigates.
    /// </summary>
    private async Task OnClickMenuItem(MenuItem menuItem)
    {
        _openedMenu = "";

        if (menuItem.NewWindow)
        {
            // Opens the Url in a new tab through browser script and leaves the current page in
            // place.
            await JsRuntime.InvokeVoidAsync("window.open", menuItem.Url, "_blank");
        }
        else
        {
            // Reached only when NewWindow is false, so the forceLoad argument here is always false
            // and navigation stays in-app.
            NavManager.NavigateTo(menuItem.Url, menuItem.NewWindow);
        }

        StateHasChanged();
    }
    #endregion By calling method
    #endregion Methods - Private

    /// <summary>
    /// Detaches the four handlers attached in OnInitialized.
    /// </summary>
    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;
        BasketService.OnBasketSideMenuOpen -= OnBasketSideMenuOpen;
        TopBarIconService.OnRefresh -= OnRefresh;
        ToastService.OnToastShow -= OnToastShow;
    }
}
