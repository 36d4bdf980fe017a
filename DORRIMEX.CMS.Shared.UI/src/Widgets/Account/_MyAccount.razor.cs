/*
 * Renders an account area. While the account is being fetched it shows a loading component. Once
 * the account arrives, it draws the section labels in three navigation blocks (a collapsible
 * mobile bar, a plain menu and a sidebar shown from medium width) next to the content of the
 * selected section. The selected section is held as a string, and clicking a menu or sidebar link
 * stores it through OnSelectItem. Blazor's re-render after that event makes RenderSelectedSection
 * pick the matching child component, which receives the fetched account through a cascading value.
 */
using DORRIMEX.CMS.Common.DTOs.Account;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.Account;
using DORRIMEX.CMS.Shared.UI.Components.Account;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Shared.UI.Widgets.Account
{
    public class _MyAccount: ComponentBase
    {
        /// <summary>
        /// The widget data for the component
        /// </summary>
        [Parameter]
        public MyAccount Widget { get; set; }

        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IAccountService AccountService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Starts true so that the first render, which Blazor performs while OnInitializedAsync
        /// awaits the account, shows the loading component. If GetAccount throws, the flag is never
        /// cleared.
        /// </summary>
        private bool _loading { get; set; } = true;
        /// <summary>
        /// Must equal one of the category strings exactly, because both the active CSS class and
        /// the switch in RenderSelectedSection compare by plain string equality. It defaults to the
        /// first category.
        /// </summary>
        private string _selectedItem { get; set; } = "My Details";
        private AccountInfoDTO _account;
        /// <summary>
        /// Menu labels in display order. They also serve as the keys matched in
        /// RenderSelectedSection, so renaming one means changing its case label there too.
        /// </summary>
        private List<string> _catergories;
        /// <summary>
        /// Adds the active class to the mobile bar when true; toggled by the bar's link and reset
        /// by OnSelectItem.
        /// </summary>
        private bool _showMobileMenuNav { get; set; } = false;


        /// <summary>
        /// Initializes the component asynchronously by setting up the category list 
        /// and retrieving the account.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _catergories = new List<string>() { "My Details",
                                                "My Orders",
                                                "Change Password",
                                                "Address Book",
                                                "Contact Preferences",
                                                "My Vouchers",
                                                "My Credits",
                                                "Logout" };

            // Awaited before _loading is cleared, so the menus, the content and the cascaded
            // account are only rendered once the call has returned.
            _account = await AccountService.GetAccount();
            _loading = false;
        }

        /// <summary>
        /// Selects the specified item in the user interface.
        /// </summary>
        /// <param name="item">The item to be selected.</param>
        private void OnSelectItem(string item)
        {
            // After this handler returns, the EventCallback triggers a re-render, so the new
            // section and the active classes appear. The mobile bar is closed so it doesn't stay
            // open over the content.
            _selectedItem = item;
            _showMobileMenuNav = false;
        }

        /// <summary>
        /// Renders the account menus and the selected section.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-container");
            if (_loading)
            {
                builder.OpenComponent<_Loading>(2);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(3, "section");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "grid-container");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "faq-list");

                builder.OpenElement(8, "div");
                // When the flag is false this yields the class string with a trailing space, for
                // example "mobile-menu-nav ".
                builder.AddAttribute(9, "class", "mobile-menu-nav " + (_showMobileMenuNav ? "active" : ""));
                builder.OpenElement(10, "a");
                builder.AddAttribute(11, "class", "bar");
                // Only flips the flag; the re-render that follows the callback adds or removes the
                // active class on the enclosing div.
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showMobileMenuNav = !_showMobileMenuNav));
                builder.OpenElement(13, "ul");
                // Each iteration reuses the same sequence numbers. Blazor's diff accepts this
                // because the numbers mark positions in the source, not item counts.
                foreach (string catergory in _catergories)
                {
                    builder.OpenElement(14, "li");
                    builder.AddAttribute(15, "class", "nav-item " + (catergory == _selectedItem ? "active" : ""));
                    // Builds an id from the label with spaces turned into hyphens, so "Change
                    // Password" becomes "faq-Change-Password".
                    builder.AddAttribute(16, "data-target-id", "faq-" + catergory.Replace(" ", "-"));
                    builder.AddContent(17, catergory);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(19, "<div class=\"icon\"><i class=\"fas fa-chevron-down\"></i></div>");
                builder.CloseElement();

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "menu");
                builder.OpenElement(23, "ul");
                foreach (string catergory in _catergories)
                {
                    builder.OpenElement(24, "li");
                    builder.AddAttribute(25, "class", "nav-item " + (catergory == _selectedItem ? "active" : ""));
                    builder.OpenElement(26, "a");
                    // C# gives each foreach iteration its own variable, so each lambda captures
                    // the category of its own link rather than the last one.
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectItem(catergory)));
                    builder.AddContent(28, catergory);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "grid-x grid-margin-x");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "cell small-12 medium-3");
                builder.OpenElement(34, "ul");
                builder.AddAttribute(35, "class", "menu-nav show-for-medium");
                // Renders the same labels and click behaviour as the menu above. The
                // show-for-medium class limits it to medium-width screens and up.
                foreach (string catergory in _catergories)
                {
                    builder.OpenElement(36, "li");
                    builder.AddAttribute(37, "class", "nav-item " + (catergory == _selectedItem ? "active" : ""));
                    builder.OpenElement(38, "a");
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSelectItem(catergory)));
                    builder.AddContent(40, catergory);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "cell small-12 medium-9");
                // Descendants that declare a cascading parameter of type AccountInfoDTO receive
                // _account from here. This is the same instance fetched in OnInitializedAsync.
                builder.OpenComponent<CascadingValue<AccountInfoDTO>>(44);
                builder.AddComponentParameter(45, "Value", _account);
                // Passed as child content rather than called directly, so the section renders
                // inside the cascading value and can receive the account.
                builder.AddComponentParameter(46, "ChildContent", (RenderFragment)RenderSelectedSection);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the section that matches the selected item.
        /// </summary>
        private void RenderSelectedSection(RenderTreeBuilder builder)
        {
            // A value with no matching case renders nothing in the content cell.
            switch (_selectedItem)
            {
                case "My Details":
                    builder.OpenComponent<_Details>(47);
                    builder.CloseComponent();
                    break;
                case "My Orders":
                    builder.OpenComponent<_Orders>(48);
                    builder.CloseComponent();
                    break;
                case "Change Password":
                    builder.OpenComponent<_ChangePassword>(49);
                    builder.CloseComponent();
                    break;
                case "Address Book":
                    builder.OpenComponent<_AddressBook>(50);
                    builder.CloseComponent();
                    break;
                case "Contact Preferences":
                    builder.OpenComponent<_MyContactPreferences>(51);
                    // Apart from the cascaded account, this section is the only one handed this
                    // component's widget data.
                    builder.AddComponentParameter(52, "Widget", Widget);
                    builder.CloseComponent();
                    break;
                case "My Vouchers":
                    builder.OpenComponent<_Vouchers>(53);
                    builder.CloseComponent();
                    break;
                case "My Credits":
                    builder.OpenComponent<_Credits>(54);
                    builder.CloseComponent();
                    break;
                case "My Vehicles":
                    builder.OpenElement(55, "DORRIMEX.CMS.Shared.UI.Components.Account._Vehicles");
                    builder.CloseElement();
                    break;
                case "Logout":
                    builder.OpenComponent<_Logout>(56);
                    builder.CloseComponent();
                    break;
            }
        }
    }
}
