/*
 * Renders a checkout step that lists each driver in the basket, lets the user enter that person's
 * details and pick an insurance product for them, and lets checkout go ahead only once every
 * driver has insurance. OnParametersSetAsync loads the insurance products for the basket's events
 * once. BuildRenderTree draws the basket and checkout sections plus a modal whose visibility
 * follows the _driver field. OnClickDriver copies the clicked item's stored details into the edit
 * fields and opens the modal. RenderDriverDetails draws the form, and OnClickDriverSave validates
 * it, writes the details back and swaps the item's insurance child through the basket service.
 * OnClickCheckout creates the checkout and navigates to it, turning known error codes into toasts.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.TrackEntry.Components.Checkout
{
    /// <summary>
    /// The component is driven by its own private fields rather than bound models. The edit fields
    /// hold one driver at a time, and every handler reads and writes them directly.
    /// </summary>
    public class _Insurance : ComponentBase
    {
        #region Injections
        [Inject]
        private IStringLocalizer<_Insurance> L { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private IProductService ProductService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private ICheckoutService CheckoutService { get; set; }

        [Inject]
        private IAccountService AccountService { get; set; }

        [Inject]
        private IWebBasketService BasketService { get; set; }
        #endregion

        #region Parameters
        /// <summary>
        /// The basket being checked out. It is read to find driver items and their child items, and
        /// the save handler changes its items' AdditionalInfoEx lists in place before sending them
        /// to the basket service.
        /// </summary>
        [Parameter]
        public BasketDTO Basket { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Starts true so the checkout section shows the loading component until
        /// OnParametersSetAsync has fetched the insurance products. If the basket never has any
        /// item groups, it stays true.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Set once the products are fetched, so later parameter updates do not call the product
        /// service again.
        /// </summary>
        private bool _loadedInsurance = false;
        /// <summary>
        /// Guards OnClickCheckout against a second call while one is running, and switches the
        /// checkout button to its disabled "Checking Out..." look.
        /// </summary>
        private bool _checkingOut = false;
        /// <summary>
        /// Guards OnClickDriverSave against re-entry while the basket calls are awaited, and
        /// disables the modal's Save button.
        /// </summary>
        private bool _saving = false;

        /// <summary>
        /// Insurance variants offered for the events in the basket. The select lists them,
        /// _selectedInsurance looks them up, and the free-insurance notice checks their prices.
        /// </summary>
        private List<ProductVariantDTO> _insuranceProducts = new List<ProductVariantDTO>();

        /// <summary>
        /// The basket item whose details are being edited. Non-null means the modal is shown, and
        /// setting it back to null closes the modal.
        /// </summary>
        private BasketItemDTO _driver = null;

        /// <summary>
        /// Edit buffers for the open driver. OnClickDriver fills them from the item's
        /// AdditionalInfoEx, and OnClickDriverSave writes them back only after validation passes.
        /// </summary>
        private string _driverFirstname = "";
        private string _driverSurname = "";
        private string _driverDNI = "";
        private DateTime? _driverDob;
        /// <summary>
        /// Id of the chosen insurance variant. It is bound to the select in the modal and preloaded
        /// from the driver's existing insurance child item, if there is one.
        /// </summary>
        private Guid? _selectedInsuranceId = null;

        /// <summary>
        /// Details of an existing policy. They are asked for, required and saved only when the
        /// selected product carries a ShowInsuranceFields entry.
        /// </summary>
        private string _insuranceCompany = "";
        private string _insuranceNumber = "";
        private string _insurancePhone = "";
        private DateTime? _insuranceExpiryDate;
        #endregion

        #region Properties
        /// <summary>
        /// Resolves the selected id to a product in _insuranceProducts. It yields null when no
        /// product's ItemId matches, including while nothing is selected.
        /// </summary>
        private ProductVariantDTO _selectedInsurance { get { return _insuranceProducts?.FirstOrDefault(a => a.ItemId == _selectedInsuranceId); } }
        /// <summary>
        /// Whole years between the entered date of birth and today, or null when no date is set. It
        /// is used for the age label and to decide which products can be bought.
        /// </summary>
        private int? _driverAge { 
            get 
            {
                if(_driverDob != null)
                {
                    var today = DateTime.Today;
                    // Subtracting the birth year first and then removing one if this year's
                    // birthday has not come yet. Example: born 30 years ago in the calendar, but
                    // with the birthday still ahead this year, gives 30, then 29.
                    var age = today.Year - _driverDob.Value.Year;
                    if (_driverDob.Value > today.AddYears(-age))
                        age--;
                    return age;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Mirrors the checks in OnClickDriverSave without the toasts. It only drives the disabled
        /// look of the Save button, so the two lists of checks need to stay in step.
        /// </summary>
        private bool _canSaveDriver
        {
            get
            {
                if(string.IsNullOrEmpty(_driverFirstname))
                    return false;
                if (string.IsNullOrEmpty(_driverSurname))
                    return false;
                if(_driverDob == null)
                    return false;
                if (string.IsNullOrEmpty(_driverDNI))
                    return false;
                if (_selectedInsuranceId == null)
                    return false;
                // Policy details become mandatory only for products flagged with
                // ShowInsuranceFields. For other products these four fields are ignored.
                if(_selectedInsurance?.AdditionalInfoEx?.Any(a => a.Type == eAdditionalInfoType.ShowInsuranceFields) == true)
                {
                    if (string.IsNullOrEmpty(_insuranceCompany))
                        return false;
                    if (string.IsNullOrEmpty(_insuranceNumber))
                        return false;
                    if (_insuranceExpiryDate == null)
                        return false;
                    if (string.IsNullOrEmpty(_insurancePhone))
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// True when every driver item has a child item carrying a ProductVariantId entry, and
        /// every driver child of that item also has such a child of its own. It goes only two
        /// levels deep, the same depth the renderer draws.
        /// </summary>
        private bool _allDriversHaveInsurance
        {
            get
            {
                // Uses the same group filter as BuildRenderTree, so the rule covers exactly the
                // groups that are shown with driver boxes.
                foreach (var group in Basket.ItemGroups.Where(ig => ig.Items.Any(i => i.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Driver))))
                {
                    foreach (var item in group.Items.Where(i => i.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Driver)))
                    {
                        // A driver counts as insured as soon as any child has a ProductVariantId
                        // entry. The entry's value is not checked against the loaded products.
                        if (!item.ChildItems.Any(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId)))
                            return false;
                        // Additional drivers are child items of the main driver item that carry
                        // their own Driver entry, and each needs its own insurance child.
                        foreach(var additionalDriver in item.ChildItems.Where(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.Driver)))
                        {
                            if (!additionalDriver.ChildItems.Any(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId)))
                                return false;
                        }
                        
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Value of the open item's ParticipantType entry, or null when the modal is closed or the
        /// entry is absent. It is used for the modal title and the insurance-company label.
        /// </summary>
        private string? _participantType { 
            get 
            {
                return _driver?.AdditionalInfoEx?.FirstOrDefault(a => a.Type == eAdditionalInfoType.ParticipantType)?.Value;
            }
        }
        #endregion

        #region Rendering
        /// <summary>
        /// The integer passed to each builder call is a sequence number Blazor uses to match
        /// elements between renders. Each one must stay fixed for its position, so new elements
        /// need new numbers, not reused ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "grid-container");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "grid-x grid-padding-x");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "cell small-12");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "basket standalone");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "title");
            __builder.OpenElement(10, "span");
            __builder.AddContent(11, (string)L["MandatoryWarning"]);
            __builder.CloseElement();
            __builder.CloseElement();
            // The free-of-charge notice appears only when at least one product is loaded and every
            // product's price is zero or missing. A null price counts as zero here.
            if (_insuranceProducts?.Count > 0 && _insuranceProducts.All(a => (a.UnitPriceIncVat ?? 0m) == 0m))
                __builder.AddMarkupContent(12, "<p>Insurance is included free of charge for this event. Please provide your necessary details via the buttons below</p>");

            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "body");
            // A null basket shows the loading component. A basket with a null or zero TotalItems
            // shows the empty-basket message instead of the driver list.
            if (Basket == null)
            {
                __builder.OpenComponent<_Loading>(15);
                __builder.CloseComponent();
            }
            else if ((Basket?.TotalItems ?? 0) == 0)
            {
                __builder.OpenElement(16, "p");
                __builder.AddContent(17, (string)L["You haven't added anything into your basket yet"]);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "items");
                __builder.OpenElement(20, "div");
                __builder.AddAttribute(21, "class", "scrollable");
                // Only groups that contain at least one item with a Driver entry are drawn. Other
                // basket items are left out of this step.
                if (Basket?.ItemGroups != null)
                {
                    foreach (var group in Basket.ItemGroups.Where(ig => ig.Items.Any(i => i.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Driver))))
                    {
                        __builder.OpenElement(22, "div");
                        __builder.AddAttribute(23, "class", "group-info");
                        __builder.OpenElement(24, "div");
                        __builder.AddAttribute(25, "class", "group-title");
                        __builder.OpenElement(26, "span");
                        __builder.AddAttribute(27, "class", "group-name");
                        __builder.AddContent(28, group.Name);
                        if (!string.IsNullOrEmpty(group.VenueFullName))
                        {
                            __builder.OpenElement(29, "em");
                            __builder.AddContent(30, group.VenueFullName);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.CloseElement();

                        __builder.OpenElement(32, "div");
                        __builder.AddAttribute(33, "class", "group-body");
                        foreach (var item in group.Items.Where(i => i.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Driver)))
                        {
                            // The Driver entry's value is used as the name shown in the driver
                            // box. It is the combined name that OnClickDriverSave rewrites on
                            // save.
                            var driverInfo = item.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.Driver);
                            // The child list is copied once here and reused below to find
                            // additional drivers.
                            var childItems = item.ChildItems.ToList();

                            __builder.OpenElement(34, "div");
                            __builder.AddAttribute(35, "class", "item-header");
                            __builder.OpenElement(36, "div");
                            __builder.AddAttribute(37, "class", "grid-x");
                            __builder.OpenElement(38, "div");
                            __builder.AddAttribute(39, "class", "cell auto");
                            __builder.OpenElement(40, "span");
                            __builder.AddAttribute(41, "class", "product-name");
                            __builder.AddContent(42, item.Name);
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.CloseElement();

                            __builder.OpenElement(44, "div");
                            __builder.AddAttribute(45, "class", "product-details has-children");
                            // The text-info block is emitted only when there is a date or any
                            // additional info, so empty items do not leave an empty div.
                            if (item.AdditionalInfoEx?.Count > 0 || !string.IsNullOrEmpty(item.Date))
                            {
                                __builder.OpenElement(46, "div");
                                __builder.AddAttribute(47, "class", "text-info");
                                if (!string.IsNullOrEmpty(item.Date))
                                {
                                    __builder.OpenElement(48, "p");
                                    __builder.AddAttribute(49, "class", "valid-for");
                                    __builder.OpenElement(50, "span");
                                    __builder.AddContent(51, (string)L["Valid For"]);
                                    __builder.AddContent(52, ": ");
                                    __builder.OpenElement(53, "em");
                                    __builder.AddContent(54, item.Date);
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                                if (item.AdditionalInfoEx?.Count > 0)
                                {
                                    var vehicleInfo = item.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.Vehicle);
                                    if (vehicleInfo != null)
                                    {
                                        __builder.OpenElement(55, "p");
                                        __builder.AddContent(56, vehicleInfo.Name);
                                        __builder.AddContent(57, " ");
                                        // Value text is appended only when present, giving "Name
                                        // - Value" or just "Name " in the paragraph.
                                        __builder.AddContent(58, !string.IsNullOrEmpty(vehicleInfo.Value) ? " - " + vehicleInfo.Value : "");
                                        __builder.CloseElement();
                                    }
                                    var sessionInfo = item.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.Session);
                                    if (sessionInfo != null)
                                    {
                                        __builder.OpenElement(59, "p");
                                        __builder.AddContent(60, sessionInfo.Name);
                                        __builder.AddContent(61, " ");
                                        __builder.AddContent(62, !string.IsNullOrEmpty(sessionInfo.Value) ? " - " + sessionInfo.Value : "");
                                        __builder.CloseElement();
                                    }
                                }
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();

                            __builder.OpenElement(64, "div");
                            __builder.AddAttribute(65, "class", "grid-x grid-margin-x small-up-2 medium-up-4 large-up-6");
                            __builder.OpenElement(66, "div");
                            __builder.AddAttribute(67, "class", "cell");
                            if (driverInfo != null)
                            {
                                __builder.OpenElement(68, "div");
                                __builder.AddAttribute(69, "class", "driver-box");
                                __builder.OpenElement(70, "p");
                                __builder.AddContent(71, driverInfo.Value);
                                __builder.CloseElement();
                                __builder.AddMarkupContent(73, "<div><i class=\"fas fa-user\"></i></div>");
                                // The button reads "Change" with success styling once an insurance
                                // child exists, and "AddInsurance" otherwise. Both open the same
                                // modal through OnClickDriver.
                                if (item.ChildItems.FirstOrDefault(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId)) != null)
                                {
                                    __builder.OpenElement(74, "a");
                                    __builder.AddAttribute(75, "class", "button small success");
                                    // Each foreach iteration captures its own item, so every
                                    // button opens the driver it was drawn next to.
                                    __builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDriver(item)));
                                    __builder.OpenElement(77, "span");
                                    __builder.AddContent(78, (string)L["Change"]);
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                                else
                                {
                                    __builder.OpenElement(79, "a");
                                    __builder.AddAttribute(80, "class", "button small");
                                    __builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDriver(item)));
                                    __builder.OpenElement(82, "span");
                                    __builder.AddContent(83, (string)L["AddInsurance"]);
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();

                            if (childItems.Count > 0)
                            {
                                // Each child item carrying a Driver entry gets its own driver box
                                // and insurance button, laid out in the same grid cell row as the
                                // main driver.
                                foreach (var additionalDriver in childItems.Where(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.Driver)))
                                {
                                    var additionalDriverInfo = additionalDriver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.Driver);
                                    __builder.OpenElement(84, "div");
                                    __builder.AddAttribute(85, "class", "cell");
                                    __builder.OpenElement(86, "div");
                                    __builder.AddAttribute(87, "class", "driver-box");
                                    __builder.OpenElement(88, "p");
                                    __builder.AddContent(89, additionalDriverInfo.Value);
                                    __builder.CloseElement();
                                    __builder.AddMarkupContent(91, "<div><i class=\"fas fa-user\"></i></div>");
                                    if (additionalDriver.ChildItems.FirstOrDefault(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId)) != null)
                                    {
                                        __builder.OpenElement(92, "a");
                                        __builder.AddAttribute(93, "class", "button small success");
                                        __builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDriver(additionalDriver)));
                                        __builder.OpenElement(95, "span");
                                        __builder.AddContent(96, (string)L["Change"]);
                                        __builder.CloseElement();
                                        __builder.CloseElement();
                                    }
                                    else
                                    {
                                        __builder.OpenElement(97, "a");
                                        __builder.AddAttribute(98, "class", "button small");
                                        __builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickDriver(additionalDriver)));
                                        __builder.OpenElement(100, "span");
                                        __builder.AddContent(101, (string)L["AddInsurance"]);
                                        __builder.CloseElement();
                                        __builder.CloseElement();
                                    }
                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                            }
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(102, "<div class=\"footer\"></div>");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(104, "div");
            __builder.AddAttribute(105, "class", "cell small-12");
            if (_loading)
            {
                __builder.OpenComponent<_Loading>(106);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenElement(107, "section");
                __builder.OpenElement(108, "h2");
                __builder.AddMarkupContent(109, "<i class=\"fas fa-credit-card\"></i> ");
                __builder.OpenElement(110, "span");
                __builder.AddContent(111, (string)L["Checkout"]);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.OpenElement(113, "div");
                __builder.AddAttribute(114, "class", "body");
                // A warning appears above the checkout text while any driver lacks insurance. It
                // uses the same check that blocks OnClickCheckout.
                if (!_allDriversHaveInsurance)
                {
                    __builder.OpenElement(115, "p");
                    __builder.AddAttribute(116, "class", "error");
                    __builder.AddContent(117, (string)L["SelectInsurance"]);
                    __builder.CloseElement();
                }
                __builder.OpenElement(118, "p");
                __builder.AddContent(119, (string)L["If you are happy with your order please click Checkout below."]);
                __builder.CloseElement();
                __builder.OpenElement(121, "div");
                __builder.AddAttribute(122, "class", "grid-x grid-padding-x");
                __builder.OpenElement(123, "div");
                __builder.AddAttribute(124, "class", "cell small-12");
                __builder.OpenElement(125, "a");
                // The disabled class only changes the look, because the click handler is still
                // attached. OnClickCheckout repeats the same checks, and those checks are what
                // actually prevent a checkout.
                __builder.AddAttribute(126, "class", "button success expanded " + (Basket?.TotalItems == 0 || !_allDriversHaveInsurance ? "disabled" : "") + " " + (_checkingOut ? "disabled" : ""));
                __builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickCheckout));
                __builder.AddMarkupContent(128, "<i class=\"fas fa-caret-right\"></i>");
                if (_checkingOut)
                {
                    __builder.OpenElement(129, "span");
                    __builder.AddContent(130, (string)L["Checking Out..."]);
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(131, "span");
                    __builder.AddContent(132, (string)L["Checkout"]);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();

            // A single modal serves every driver. Its content comes from RenderDriverDetails, so
            // it reflects whichever item OnClickDriver last stored in _driver.
            __builder.OpenComponent<_Modal>(134);
            __builder.AddComponentParameter(135, "Title", _participantType + " Detalis...");
            // Visibility is derived from _driver, so opening and closing the modal is done only by
            // setting that field.
            __builder.AddComponentParameter(136, "Shown", (bool?)(_driver != null));
            // Cancelling clears _driver, which hides the modal and drops the edits. The edit
            // buffers keep their text until OnClickDriver refills them.
            __builder.AddComponentParameter(137, "OnCancel", EventCallback.Factory.Create(this, () => { _driver = null; }));
            __builder.AddComponentParameter(138, "Size", "small");
            __builder.AddAttribute(139, "ChildContent", (RenderFragment)RenderDriverDetails);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Body of the driver modal: name, DNI and date-of-birth inputs. The insurance select and
        /// Save button appear only after a date of birth is entered, because which products can be
        /// bought depends on age.
        /// </summary>
        private void RenderDriverDetails(RenderTreeBuilder __builder)
        {
            // The modal can render while hidden, so nothing is drawn without a driver to edit.
            if (_driver == null)
                return;

            __builder.OpenElement(140, "div");
            __builder.AddAttribute(141, "class", "grid-x");

            __builder.OpenElement(142, "div");
            __builder.AddAttribute(143, "class", "cell small-12 medium-6");
            __builder.OpenElement(144, "label");
            __builder.AddContent(145, (string)L["Firstname"]);
            __builder.CloseElement();
            __builder.OpenElement(147, "input");
            __builder.AddAttribute(148, "type", "text");
            __builder.AddAttribute(149, "value", BindConverter.FormatValue(_driverFirstname));
            // Each onchange binder writes straight into its edit field. Nothing reaches the basket
            // item until Save succeeds validation.
            __builder.AddAttribute(150, "onchange", EventCallback.Factory.CreateBinder(this, value => _driverFirstname = value, _driverFirstname));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(152, "div");
            __builder.AddAttribute(153, "class", "cell small-12 medium-6");
            __builder.OpenElement(154, "label");
            __builder.AddContent(155, (string)L["Surname"]);
            __builder.CloseElement();
            __builder.OpenElement(157, "input");
            __builder.AddAttribute(158, "type", "text");
            __builder.AddAttribute(159, "value", BindConverter.FormatValue(_driverSurname));
            __builder.AddAttribute(160, "onchange", EventCallback.Factory.CreateBinder(this, value => _driverSurname = value, _driverSurname));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(162, "div");
            __builder.AddAttribute(163, "class", "cell small-12");
            __builder.OpenElement(164, "label");
            __builder.AddContent(165, (string)L["DNI"]);
            __builder.CloseElement();
            __builder.AddMarkupContent(167, "<small>Please ensure this is entered accurately</small>");
            __builder.OpenElement(168, "input");
            __builder.AddAttribute(169, "type", "text");
            __builder.AddAttribute(170, "value", BindConverter.FormatValue(_driverDNI));
            __builder.AddAttribute(171, "onchange", EventCallback.Factory.CreateBinder(this, value => _driverDNI = value, _driverDNI));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();

            __builder.OpenElement(173, "div");
            __builder.AddAttribute(174, "class", "cell small-12");
            __builder.OpenElement(175, "label");
            __builder.AddContent(176, (string)L["DoB"]);
            __builder.CloseElement();
            __builder.OpenElement(178, "input");
            __builder.AddAttribute(179, "type", "date");
            // The date input uses the invariant yyyy-MM-dd format in both directions. That matches
            // the format OnClickDriverSave stores.
            __builder.AddAttribute(180, "value", BindConverter.FormatValue(_driverDob, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            __builder.AddAttribute(181, "onchange", EventCallback.Factory.CreateBinder(this, value => _driverDob = value, _driverDob, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();

            // Without a date of birth, only a prompt is shown. CanInsuranceBePurchased needs an
            // age to decide which options are enabled.
            if (_driverDob == null)
            {
                __builder.OpenElement(182, "p");
                __builder.AddContent(183, (string)L["DoBRequest"]);
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(184, "div");
                __builder.AddAttribute(185, "class", "cell small-12");
                __builder.OpenElement(186, "label");
                // The computed age is passed as a format argument to the localized label.
                __builder.AddContent(187, (string)L["InsuranceYourAge", _driverAge]);
                __builder.CloseElement();
                if (_insuranceProducts?.Count > 0)
                {
                    bool anyAvailable = false;
                    __builder.OpenElement(188, "select");
                    __builder.AddAttribute(189, "style", "width: 100%");
                    __builder.AddAttribute(190, "value", BindConverter.FormatValue<Guid?>(_selectedInsuranceId));
                    // The select binds to a nullable Guid, and each option's value is the
                    // product's ItemId, so choosing an option sets _selectedInsuranceId directly.
                    __builder.AddAttribute(191, "onchange", EventCallback.Factory.CreateBinder<Guid?>(this, value => _selectedInsuranceId = value, _selectedInsuranceId));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.OpenElement(192, "option");
                    __builder.AddContent(193, (string)L["PleaseSelect"]);
                    __builder.CloseElement();
                    foreach (var product in _insuranceProducts)
                    {
                        // Products that cannot be bought at the entered age are still listed, but
                        // disabled and marked N/A, so the user sees every option.
                        if (CanInsuranceBePurchased(product))
                        {
                            anyAvailable = true;
                            __builder.OpenElement(194, "option");
                            __builder.AddAttribute(195, "value", product.ItemId);
                            __builder.AddContent(196, product.Name);
                            __builder.AddContent(197, " - ");
                            __builder.AddContent(198, CurrencyFormatter.ToFormattedCurrencyString(product.UnitPriceIncVat, product.CurrencyCode, 2));
                            __builder.CloseElement();
                        }
                        else
                        {
                            __builder.OpenElement(199, "option");
                            __builder.AddAttribute(200, "value", product.ItemId);
                            __builder.AddAttribute(201, "disabled", "disabled");
                            __builder.AddContent(202, product.Name);
                            __builder.AddContent(203, " - N/A");
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();
                    // If the age rules leave no enabled option, an error paragraph is added below
                    // the select.
                    if (!anyAvailable)
                        __builder.AddMarkupContent(204, "<p class=\"error\">Unfortunately we don't have any insurance products available to offer you based on your supplied age. Please contact us for further information.</p>");
                }
                else
                {
                    __builder.OpenElement(205, "select");
                    __builder.OpenElement(206, "option");
                    __builder.AddContent(207, "No insurance products available - please contact us");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                // Policy fields appear only for a selected product flagged with
                // ShowInsuranceFields, the same condition under which _canSaveDriver and
                // OnClickDriverSave require them.
                if (_selectedInsurance?.AdditionalInfoEx?.Any(a => a.Type == eAdditionalInfoType.ShowInsuranceFields) == true)
                {
                    __builder.OpenElement(208, "p");
                    __builder.AddContent(209, (string)L["ExistingPolicy"]);
                    __builder.CloseElement();
                    // The participant type is compared with the localized "Driver" text. The
                    // company label therefore depends on the stored value being in the same
                    // language as the localizer's entry.
                    if (_participantType == (string)L["Driver"])
                    {
                        __builder.OpenElement(210, "label");
                        __builder.AddContent(211, (string)L["InsuranceCompany"]);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(212, "label");
                        __builder.AddContent(213, (string)L["InsuranceFederationCompany"]);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(214, "input");
                    __builder.AddAttribute(215, "type", "text");
                    __builder.AddAttribute(216, "value", BindConverter.FormatValue(_insuranceCompany));
                    __builder.AddAttribute(217, "onchange", EventCallback.Factory.CreateBinder(this, value => _insuranceCompany = value, _insuranceCompany));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();

                    __builder.OpenElement(219, "label");
                    __builder.AddContent(220, (string)L["InsuranceNumber"]);
                    __builder.CloseElement();
                    __builder.OpenElement(222, "input");
                    __builder.AddAttribute(223, "type", "text");
                    __builder.AddAttribute(224, "value", BindConverter.FormatValue(_insuranceNumber));
                    __builder.AddAttribute(225, "onchange", EventCallback.Factory.CreateBinder(this, value => _insuranceNumber = value, _insuranceNumber));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();

                    __builder.OpenElement(227, "label");
                    __builder.AddContent(228, (string)L["ExpiryDate"]);
                    __builder.CloseElement();
                    __builder.OpenElement(230, "input");
                    __builder.AddAttribute(231, "type", "date");
                    __builder.AddAttribute(232, "value", BindConverter.FormatValue(_insuranceExpiryDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    __builder.AddAttribute(233, "onchange", EventCallback.Factory.CreateBinder(this, value => _insuranceExpiryDate = value, _insuranceExpiryDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();

                    __builder.OpenElement(235, "label");
                    __builder.AddContent(236, (string)L["InsuranceTelephone"]);
                    __builder.CloseElement();
                    __builder.OpenElement(238, "input");
                    __builder.AddAttribute(239, "type", "text");
                    __builder.AddAttribute(240, "value", BindConverter.FormatValue(_insurancePhone));
                    __builder.AddAttribute(241, "onchange", EventCallback.Factory.CreateBinder(this, value => _insurancePhone = value, _insurancePhone));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                }
                __builder.CloseElement();

                __builder.OpenElement(243, "div");
                __builder.AddAttribute(244, "class", "cell small-12");
                __builder.OpenElement(245, "a");
                // Save is styled disabled while saving or while _canSaveDriver is false.
                // OnClickDriverSave still runs its own checks and shows a toast naming the first
                // missing field.
                __builder.AddAttribute(246, "class", "button " + (_saving ? "disabled" : "") + " " + (_canSaveDriver ? "" : "disabled"));
                __builder.AddAttribute(247, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickDriverSave));
                if (_saving)
                {
                    __builder.OpenElement(248, "span");
                    __builder.AddContent(249, (string)L["Saving"]);
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(250, "span");
                    __builder.AddContent(251, (string)L["Save"]);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        #endregion

        #region Page Events
        protected override async Task OnParametersSetAsync()
        {
            // Products load on the first parameter set that brings a basket with item groups. The
            // _loadedInsurance flag stops any later reload.
            if (Basket?.ItemGroups?.Count > 0 && !_loadedInsurance)
            {
                // Asks for insurance for the distinct event ids in the basket. Groups with a null
                // EventId add nothing to the request.
                _insuranceProducts = await ProductService.GetTrackEntryInsuranceProducts(Basket.ItemGroups.Where(a => a.EventId != null).Select(a => a.EventId.Value).Distinct().ToList());
                _loadedInsurance = true;
                _loading = false;
            }
        }

        /// <summary>
        /// Opens the modal for an item by storing it in _driver and loading the edit fields from
        /// its AdditionalInfoEx. A missing entry resets the field rather than keeping the previous
        /// driver's value.
        /// </summary>
        private void OnClickDriver(BasketItemDTO item)
        {
            _driver = item;
            var firstnameInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DriverFirstname);
            if (firstnameInfo != null)
                _driverFirstname = firstnameInfo.Value;
            else
                _driverFirstname = "";
            var surnameInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DriverSurname);
            if (surnameInfo != null)
                _driverSurname = surnameInfo.Value;
            else
                _driverSurname = "";
            var driverDobInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DoB);
            // The stored date of birth is parsed back from its text value. OnClickDriverSave
            // writes it in yyyy-MM-dd form.
            if (driverDobInfo != null)
                _driverDob = DateTime.Parse(driverDobInfo.Value);
            else
                _driverDob = null;
            var driverDNIInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DNI);
            if (driverDNIInfo != null)
                _driverDNI = driverDNIInfo.Value;
            else
                _driverDNI = "";
            // The first child item carrying a ProductVariantId entry is treated as this driver's
            // insurance, and its value is parsed to preselect that product.
            var driverInsuranceInfo = _driver.ChildItems.FirstOrDefault(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId));
            if(driverInsuranceInfo != null)
            {
                var driverInsuranceIdInfo = driverInsuranceInfo.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.ProductVariantId);
                if(driverInsuranceIdInfo != null)
                    _selectedInsuranceId = Guid.Parse(driverInsuranceIdInfo.Value);
                else
                    _selectedInsuranceId = null;
            }
            else
                _selectedInsuranceId = null;
        }
        /// <summary>
        /// Validates the edit fields and updates the driver item's details. It then removes the
        /// driver's current insurance child and adds the chosen product as a new child, so repeated
        /// saves replace the insurance rather than adding another.
        /// </summary>
        private async Task OnClickDriverSave()
        {
            // A click that arrives while an earlier save is still awaiting the basket service is
            // ignored.
            if(_saving)
                return;
            // Checks run in a fixed order, and only the first missing value is reported as a
            // toast.
            if (string.IsNullOrEmpty(_driverFirstname))
            {
                ToastService.ShowToast(L["DriverFirstname"], ToastLevel.Warning);
                return;
            }

            if (string.IsNullOrEmpty(_driverSurname))
            {
                ToastService.ShowToast(L["DriverSurname"], ToastLevel.Warning);
                return;
            }

            if (_driverDob == null)
            {
                ToastService.ShowToast(L["DriverDoB"], ToastLevel.Warning);
                return;
            }

            if (string.IsNullOrEmpty(_driverDNI))
            {
                ToastService.ShowToast(L["DriverDNI"], ToastLevel.Warning);
                return;
            }

            if (_selectedInsuranceId == null)
            {
                ToastService.ShowToast(L["InsuranceOption"], ToastLevel.Warning);
                return;
            }

            if (_selectedInsurance?.AdditionalInfoEx?.Any(a => a.Type == eAdditionalInfoType.ShowInsuranceFields) == true)
            {
                if (string.IsNullOrEmpty(_insuranceCompany))
                {
                    ToastService.ShowToast(L["InsuranceCompanyName"], ToastLevel.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(_insuranceNumber))
                {
                    ToastService.ShowToast(L["InsurancePolicyNumber"], ToastLevel.Warning);
                    return;
                }
                if (_insuranceExpiryDate == null)
                {
                    ToastService.ShowToast(L["InsuranceExpiryDate"], ToastLevel.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(_insurancePhone))
                {
                    ToastService.ShowToast(L["InsuranceEmergency"], ToastLevel.Warning);
                    return;
                }
            }

            // Set only after validation passes, so a failed check leaves the button usable.
            _saving = true;

            // Firstname and surname entries are updated only if the item already has them. DoB and
            // DNI below are added when missing.
            var driverFirstnameInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DriverFirstname);
            if (driverFirstnameInfo != null)
                driverFirstnameInfo.Value = _driverFirstname;

            var driverSurnameInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DriverSurname);
            if (driverSurnameInfo != null)
                driverSurnameInfo.Value = _driverSurname;

            // The combined name in the Driver entry is refreshed too, so the driver box on the
            // page shows the edited name.
            var driverNameInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.Driver);
            if (driverNameInfo != null)
                driverNameInfo.Value = _driverFirstname + " " + _driverSurname;

            var driverDobInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DoB);
            // Dates are stored as yyyy-MM-dd text, the same format the date input binds with.
            if (driverDobInfo == null)
                _driver.AdditionalInfoEx.Add(new AdditionalInfoDTO { Name = L["DoB"], Type = eAdditionalInfoType.DoB, Value = _driverDob.Value.ToString("yyyy-MM-dd") });
            else
                driverDobInfo.Value = _driverDob.Value.ToString("yyyy-MM-dd");

            var driverDNIInfo = _driver.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.DNI);
            if (driverDNIInfo == null)
                _driver.AdditionalInfoEx.Add(new AdditionalInfoDTO { Name = L["DNI"], Type = eAdditionalInfoType.DNI, Value = _driverDNI});
            else
                driverDNIInfo.Value = _driverDNI;
            
            // Only the first child carrying a ProductVariantId is removed, which is the same child
            // that OnClickDriver and the render code treat as the insurance.
            var driverInsuranceInfo = _driver.ChildItems.FirstOrDefault(a => a.AdditionalInfoEx.Any(b => b.Type == eAdditionalInfoType.ProductVariantId));
            if(driverInsuranceInfo != null)
                await BasketService.RemoveItem(driverInsuranceInfo.Id);

            // The driver item's updated details are sent before the new insurance item is added.
            await BasketService.UpdateAdditionalInfoEx(_driver);

            // The new insurance item records whom it is for, which variant was chosen, and two
            // entries named HideIndividualCancellation and HideUpgrade.
            List<AdditionalInfoDTO> additionalInfoEx = new List<AdditionalInfoDTO> {
                new AdditionalInfoDTO { Name = "For", Value = _driverFirstname + " " + _driverSurname, Type = eAdditionalInfoType.For },
                new AdditionalInfoDTO { Type = eAdditionalInfoType.ProductVariantId, Value = _selectedInsuranceId.Value.ToString() },
                new AdditionalInfoDTO { Type = eAdditionalInfoType.HideIndividualCancellation },
                new AdditionalInfoDTO { Type = eAdditionalInfoType.HideUpgrade }
            };
            // Policy details are attached as extra entries only when the selected product asks for
            // them.
            if (_selectedInsurance?.AdditionalInfoEx?.Any(a => a.Type == eAdditionalInfoType.ShowInsuranceFields) == true)
            {
                additionalInfoEx.Add(new AdditionalInfoDTO { Name = "Insurance Company / Federation", Value = _insuranceCompany, Type = eAdditionalInfoType.SpecificDriverInsurance_Company });
                additionalInfoEx.Add(new AdditionalInfoDTO { Name = "Insurance Policy Number", Value = _insuranceNumber, Type = eAdditionalInfoType.SpecificDriverInsurance_Number });
                additionalInfoEx.Add(new AdditionalInfoDTO { Name = "Insurance Expiry Date", Value = _insuranceExpiryDate.Value.ToString("yyyy-MM-dd"), Type = eAdditionalInfoType.SpecificDriverInsurance_ExpiryDate });
                additionalInfoEx.Add(new AdditionalInfoDTO { Name = "Insurance Contact Number", Value = _insurancePhone, Type = eAdditionalInfoType.SpecificDriverInsurance_PhoneNumber });
            }

            // ParentBasketItemId ties the insurance to this driver, making it the child item that
            // _allDriversHaveInsurance and the button labels look for. A quantity of one is added
            // per driver.
            var addResponse = await BasketService.AddProductVariant(new ProductVariantDTO { ItemId = _selectedInsuranceId.Value, QuantityRequired = 1, ParentBasketItemId = _driver.Id, AdditionalInfoEx = additionalInfoEx }, "");

            // On failure the result code is passed to the localized error text. The old insurance
            // child has already been removed by this point.
            if (addResponse.Result != eAddBasketResult.Success)
                ToastService.ShowToast(L["Error Adding Insurance To Basket", addResponse.Result], ToastLevel.Error);
            _saving = false;

            // The modal closes whether or not the add succeeded, because visibility follows
            // _driver.
            _driver = null;
        }

        /// <summary>
        /// Creates a checkout and sends the user to the checkout page with the returned order id.
        /// Responses starting with ERR are mapped to toasts instead.
        /// </summary>
        private async Task OnClickCheckout()
        {
            // The same conditions that style the button disabled are enforced here: no checkout in
            // progress, a basket not reporting zero items, and every driver insured.
            if (!_checkingOut && Basket?.TotalItems != 0 && _allDriversHaveInsurance)
            {
                _checkingOut = true;
                string checkoutResponse = await CheckoutService.CreateCheckout();
                if (checkoutResponse.StartsWith("ERR"))
                {
                    // The text after ERR selects the message: "1" gives BasketExpired and "2"
                    // gives SessionExpired. Any other code shows nothing.
                    switch (checkoutResponse.Replace("ERR", ""))
                    {
                        case "1":
                            ToastService.ShowToast(L["BasketExpired"], ToastLevel.Warning);
                            _checkingOut = false;
                            break;
                        case "2":
                            ToastService.ShowToast(L["SessionExpired"], ToastLevel.Warning);
                            _checkingOut = false;
                            break;
                    }
                }
                else if (!string.IsNullOrEmpty(checkoutResponse))
                {
                    // An empty non-error response leads to no navigation and no message.
                    NavManager.NavigateTo(@"/checkout?orderId=" + checkoutResponse, false, false);
                }
                // Reset on every path, including after navigation and unknown error codes, so the
                // button becomes usable again.
                _checkingOut = false;
            }
        }

        /// <summary>
        /// Decides whether a product is offered at the driver's current age. A product passes if it
        /// has a FederationNotLicensedAgeMin entry and the age is 65 to 74, or a FederationAgeMin
        /// entry and the age is 16 to 64, or a ShowInsuranceFields entry at any age.
        /// </summary>
        private bool CanInsuranceBePurchased(ProductVariantDTO productDTO)
        {
            // Comparisons with a null age are false, so without a date of birth only the
            // ShowInsuranceFields rule can pass. Example: age 70 passes the first rule only, and
            // age 40 passes the second only.
            if (productDTO.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Insurance_FederationNotLicensedAgeMin) && _driverAge >= 65 && _driverAge <= 74)
                return true;
            if (productDTO.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.Insurance_FederationAgeMin) && _driverAge >= 16 && _driverAge <= 64)
                return true;
            // Products that collect existing-policy details are offered regardless of age.
            if (productDTO.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.ShowInsuranceFields))
                return true;
            return false;
        }
        #endregion
    }
}
