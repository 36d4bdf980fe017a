/*
 * Renders a frequently-asked-questions section from a list widget, grouping its items into
 * categories by their ShortDesc text. Each category gets a side menu entry, a mobile dropdown
 * entry when there is more than one category, and a section of collapsible question and answer
 * blocks. Clicking a menu entry scrolls to that section through a global JavaScript function, and
 * clicking a question flips the item's Show flag to open or close it. After the first render a
 * JavaScript module for this widget is imported and started with a reference back to the
 * component, which Dispose releases.
 */
using System.Linq;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Shared;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Shared.UI.Widgets.CALRENO
{
    public class _FAQ : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public ListOfItems Widget { get; set; }

        /// <summary>
        /// Guards the module import in OnAfterRenderAsync; set once and never cleared.
        /// </summary>
        private bool _jsInitilazed;
        private IJSObjectReference? _jsModule;
        private DotNetObjectReference<_FAQ>? _objRef;
        /// <summary>
        /// Toggled by clicks on the mobile menu and reflected as the active class on it.
        /// </summary>
        private bool _showMobileMenu;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null widget renders nothing at all, not even the section element.
            if (Widget == null)
                return;

            // Categories are the distinct ShortDesc values; the first one is the only entry marked
            // active in every menu, and this code never moves the active class.
            var categories = Widget.Items.Select(a => a.ShortDesc).Distinct().ToList();
            var firstCategory = categories.FirstOrDefault();

            builder.OpenElement(0, "section");
            if (Widget.ShowHeader)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "widget-header");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "grid-x");
                builder.AddMarkupContent(5, "<div class=\"cell shrink icon\"><i class=\"fas fa-map-marker-alt\"></i></div>\r\n                    ");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "cell auto text");
                builder.OpenElement(8, "h2");
                builder.AddContent(9, (MarkupString)Widget.Title);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n                    ");
                builder.AddMarkupContent(11, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "grid-container");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "faq-list");

            // The mobile dropdown is only built for two or more categories; with a single category
            // only the side menu and the sections appear.
            if (categories.Count > 1)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "mobile-menu-nav " + (_showMobileMenu ? "active" : ""));
                // The handler sits on the whole dropdown wrapper, which also contains the menu
                // links, so a click on a category link there also toggles the mobile menu.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickMobileMenu));
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "bar");
                builder.OpenElement(21, "ul");
                foreach (var category in categories)
                {
                    builder.OpenElement(22, "li");
                    builder.AddAttribute(23, "class", "nav-item " + (category == firstCategory ? "active" : ""));
                    builder.AddContent(24, category);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n                        ");
                builder.AddMarkupContent(26, "<div class=\"icon\"><i class=\"fas fa-chevron-down\"></i></div>");
                builder.CloseElement();
                builder.AddMarkupContent(27, "\r\n                    ");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "menu");
                builder.OpenElement(30, "ul");
                foreach (var category in categories)
                {
                    builder.OpenElement(31, "li");
                    builder.AddAttribute(32, "class", "nav-item " + (category == firstCategory ? "active" : ""));
                    builder.OpenElement(33, "a");
                    // The lambda captures the loop variable; C# gives each foreach iteration its
                    // own variable, so every link scrolls to its own category.
                    builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCategory(category)));
                    builder.AddContent(35, category);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "grid-x grid-margin-x");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "cell small-12 medium-3");
            builder.OpenElement(40, "ul");
            builder.AddAttribute(41, "class", "menu-nav show-for-medium");
            // The side menu is built regardless of how many categories there are.
            foreach (var category in categories)
            {
                builder.OpenElement(42, "li");
                builder.AddAttribute(43, "class", "nav-item " + (category == firstCategory ? "active" : ""));
                builder.OpenElement(44, "a");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCategory(category)));
                builder.AddContent(46, category);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n                    ");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "cell small-12 medium-9");
            foreach (var category in categories)
            {
                builder.OpenElement(50, "div");
                // This id must match the one OnClickCategory builds: spaces become hyphens and
                // nothing else changes, e.g. "Getting There" gives faq-Getting-There.
                builder.AddAttribute(51, "id", "faq-" + category.Replace(" ", "-"));
                builder.AddAttribute(52, "class", "catergory");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "widget-header");
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "grid-x");
                builder.AddMarkupContent(57, "<div class=\"cell shrink icon\"><i class=\"fas fa-map-marker-alt\"></i></div>\r\n                                        ");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "cell auto text");
                builder.OpenElement(60, "h2");
                builder.OpenElement(61, "span");
                builder.AddContent(62, category);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(63, "\r\n                                        ");
                builder.AddMarkupContent(64, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
                builder.CloseElement();
                builder.CloseElement();

                // Items are filtered by exact ShortDesc match, so each item appears under exactly
                // one category section.
                foreach (var item in Widget.Items.Where(a => a.ShortDesc == category).ToList())
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "item " + (item.Show ? "open" : ""));
                    builder.OpenElement(67, "a");
                    builder.AddAttribute(68, "class", "question");
                    // The toggle changes the item object held by the Widget parameter; the event
                    // callback then re-renders, and the open class follows the new Show value.
                    builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { item.Show = !item.Show; }));
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "grid-x");
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "cell auto");
                    builder.OpenElement(74, "h4");
                    // Item titles, answers and the header title are cast to MarkupString and
                    // inserted as raw HTML, while category names go through AddContent and are
                    // text-encoded.
                    builder.AddContent(75, (MarkupString)item.Title);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(76, "\r\n                                            ");
                    builder.AddMarkupContent(77, "<div class=\"cell shrink\"><i class=\"fas fa-chevron-down\"></i></div>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(78, "\r\n                                    ");
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "answer");
                    builder.AddContent(81, (MarkupString)item.Desc);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // Closes, in order, the answers column, the grid row, the list, the grid container and
            // the section.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Every item starts closed when the component is first initialized; later parameter
            // updates do not reset the flags.
            Widget.Items.ForEach(a =>
            {
                a.Show = false;
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // A flag is used instead of firstRender, and it is set before the first await so an
            // after-render call that starts while the import is pending does not import the module
            // a second time.
            if (!_jsInitilazed)
            {
                _jsInitilazed = true;
                // The module is loaded from the library's static content path with a dynamic
                // JavaScript import.
                _jsModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/DORRIMEX.CMS.Shared.UI/Widgets/CALRENO/_FAQ.razor.js");
                _objRef = DotNetObjectReference.Create(this);
                // The module's start function receives a DotNetObjectReference to this component,
                // which stays alive until Dispose.
                await _jsModule.InvokeVoidAsync("start", _objRef);
            }
        }

        private async Task OnClickCategory(string catergory)
        {
            // Builds the same id as the category sections; the scroll function is a global
            // JavaScript function, not one from the imported module.
            var idToScroll = "faq-" + catergory.Replace(" ", "-");
            await JsRuntime.InvokeVoidAsync("ScrollElementIntoView", idToScroll);
        }

        private void OnClickMobileMenu()
        {
            _showMobileMenu = !_showMobileMenu;
        }

        /// <summary>
        /// Releases the .NET object reference handed to the JavaScript module.
        /// </summary>
        public void Dispose() => _objRef?.Dispose();
    }
}
