/*
 * Renders the final checkout step as two columns. The left column shows a spinner until the
 * summary has been fetched, then optional recommended products, a consent section and the Back and
 * Checkout buttons; the right column shows the parent's basket in summary mode. The summary is
 * fetched once on initialisation and decides which sections the left column offers. Every checkout
 * click goes through ClickCheckout, whether it comes from the main button, the spot picker or the
 * prerequisite modal. ClickCheckout first requires every prerequisite to be accepted, then either
 * hands off to the parent's callback or creates the order itself and navigates to it.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout;

/// <summary>
/// Markup is built directly in BuildRenderTree. Each sequence number is a fixed constant per call
/// site, so Blazor's diff can match frames between renders, including frames emitted repeatedly
/// inside loops.
/// </summary>
public class _Summary : ComponentBase
{
    /// <summary>
    /// True until OnInitializedAsync has awaited the summary; while it is true the left column
    /// shows only the _Loading component.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set while a checkout is running. It adds a disabled class to the checkout buttons, and
    /// ClickCheckout returns early on repeated clicks while it is set.
    /// </summary>
    private bool _checkingOut = false;
    /// <summary>
    /// Controls whether _PickYourSpot is rendered; the Pick button sets it and the picker's OnClose
    /// callback clears it.
    /// </summary>
    private bool _showPickYourSpot = false;

    [Inject]
    private IStringLocalizer<_Summary> L { get; set; } = default!;

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private IToastService ToastService { get; set; } = default!;

    [Inject]
    private IModalService ModalService { get; set; } = default!;

    [Inject]
    private IWebBasketService BasketService { get; set; } = default!;

    [Inject]
    private ICheckoutService CheckoutService { get; set; } = default!;

    [Inject]
    private IAccountService AccountService { get; set; } = default!;

    [Parameter]
    public EventCallback OnClickBack { get; set; }

    [Parameter]
    public EventCallback OnClickCheckout { get; set; }

    /// <summary>
    /// May be null. The null-conditional checks below then treat the basket as not needing spots
    /// and as not empty.
    /// </summary>
    [Parameter]
    public Common.DTOs.Basket.BasketDTO Basket { get; set; }

    /// <summary>
    /// Null until loaded; its recommendations, consent options and prerequisites decide which
    /// sections appear.
    /// </summary>
    private Common.DTOs.Checkout.SummaryDTO? _summary;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-x grid-padding-x");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cell small-12 large-7");
        // Only the left column waits for the summary; the right-hand basket uses the Basket
        // parameter, so it renders during loading too.
        if (_loading)
        {
            builder.OpenComponent<_Loading>(4);
            builder.CloseComponent();
        }
        else
        {
            // Count > 0 on a null-propagated int? is false when either reference is null, so a
            // missing list and an empty list both hide the section.
            if (_summary?.RecommendProducts?.Count > 0)
            {
                builder.OpenElement(5, "section");
                builder.OpenElement(6, "h2");
                builder.AddMarkupContent(7, "<i class=\"fas fa-thumbs-up\"></i>\r\n                        ");
                builder.OpenElement(8, "span");
                builder.AddContent(9, L["Recommended Products"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n                    ");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "body");
                foreach (var collection in _summary.RecommendProducts)
                {
                    // Collection headings appear only when there is more than one collection; a
                    // single collection's products sit directly under the section title.
                    if (_summary.RecommendProducts.Count > 1)
                    {
                        builder.OpenElement(13, "h2");
                        builder.AddContent(14, collection.Name);
                        builder.CloseElement();
                    }
                    foreach (var product in collection.Products)
                    {
                        builder.OpenComponent<_RecommendedProduct>(15);
                        builder.AddComponentParameter(16, "Product", product);
                        // All recommended products share one handler, which receives the variant
                        // chosen inside _RecommendedProduct.
                        builder.AddComponentParameter(17, "OnClickAddToBasket", EventCallback.Factory.Create<Common.DTOs.Product.ProductVariantDTO>(this, OnClickAddToBasket));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // The section appears only when no option is allowed. All returns true for an empty
            // list, so a non-null empty list still shows the heading and text, and the Count check
            // below leaves out the empty checkbox grid. A null list yields null, which is not
            // equal to true.
            if (_summary?.DataProtectionOptions?.All(a => !a.Allow) == true)
            {
                builder.OpenElement(18, "section");
                builder.OpenElement(19, "h2");
                builder.AddMarkupContent(20, "<i class=\"fas fa-messages\"></i>\r\n                        ");
                builder.OpenElement(21, "span");
                builder.AddContent(22, L["Keep in touch"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(23, "\r\n                    ");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "body");
                builder.OpenElement(26, "p");
                builder.AddContent(27, L["Keep in touch consent"]);
                builder.CloseElement();
                if (_summary?.DataProtectionOptions?.Count > 0)
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "grid-x");
                    foreach (var option in _summary.DataProtectionOptions)
                    {
                        builder.OpenElement(30, "div");
                        builder.AddAttribute(31, "class", "cell small-1");
                        builder.OpenElement(32, "input");
                        builder.AddAttribute(33, "type", "checkbox");
                        builder.AddAttribute(34, "class", "large");
                        builder.AddAttribute(35, "checked", option.Allow);
                        // The foreach variable is fresh on each iteration, so each lambda passes
                        // its own option to OnDataProtectionChanged.
                        builder.AddAttribute(36, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnDataProtectionChanged(option, e)));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(37, "\r\n                                ");
                        builder.OpenElement(38, "div");
                        builder.AddAttribute(39, "class", "cell small-11");
                        builder.OpenElement(40, "p");
                        builder.AddContent(41, option.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(42, "section");
            builder.OpenElement(43, "h2");
            builder.AddMarkupContent(44, "<i class=\"fas fa-credit-card\"></i>\r\n                ");
            builder.OpenElement(45, "span");
            builder.AddContent(46, L["Checkout"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n            ");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "body");
            builder.OpenElement(50, "p");
            builder.AddContent(51, L["If you are happy with your order please click Checkout below."]);
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n                ");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "grid-x grid-padding-x");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "cell small-6");
            builder.OpenElement(57, "a");
            builder.AddAttribute(58, "class", "button prev-step expanded");
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickBack));
            builder.AddMarkupContent(60, "<i class=\"fas fa-caret-left\"></i>\r\n                            ");
            builder.OpenElement(61, "span");
            builder.AddContent(62, L["Back"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(63, "\r\n                    ");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "cell small-6");
            // When spots must be picked, the Checkout button is replaced by one that opens the
            // spot picker, whose OnContinue runs the same ClickCheckout.
            if (Basket?.NeedsToPickSpots ?? false)
            {
                builder.OpenElement(66, "a");
                builder.AddAttribute(67, "class", "button expanded");
                // Creating the callback with this as receiver makes Blazor re-render the component
                // after the lambda runs, which is what brings the picker into the tree.
                builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showPickYourSpot = true; }));
                builder.OpenElement(69, "span");
                builder.AddContent(70, L["Pick your"]);
                builder.AddContent(71, " ");
                builder.AddContent(72, Basket?.NeedsToPickSpotName);
                builder.AddContent(73, "(s)");
                builder.CloseElement();
                builder.AddMarkupContent(74, "\r\n                                <i class=\"fas fa-caret-right\"></i>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(75, "a");
                // Example: with TotalItems 0 and no checkout running, the class is "button success
                // expanded disabled "; with both conditions true it ends in "disabled disabled".
                // The class only affects styling, so ClickCheckout repeats both checks itself.
                builder.AddAttribute(76, "class", string.Concat("button success expanded ", Basket?.TotalItems == 0 ? "disabled" : "", " ", _checkingOut ? "disabled" : ""));
                builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickCheckout));
                builder.AddMarkupContent(78, "<i class=\"fas fa-caret-right\"></i>");
                if (_checkingOut)
                {
                    builder.OpenElement(79, "span");
                    builder.AddContent(80, L["Checking Out..."]);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(81, "span");
                    builder.AddContent(82, L["Checkout"]);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(83, "\r\n    ");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "cell small-12 large-5");
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "basket-container");
        // The right column renders the basket in summary mode from the parent's Basket,
        // independent of the loading state.
        builder.OpenComponent<_Basket>(88);
        builder.AddComponentParameter(89, "IsSummary", true);
        builder.AddComponentParameter(90, "BasketDTO", Basket);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Rendered after the grid and kept until OnClose clears the flag.
        if (_showPickYourSpot)
        {
            builder.OpenComponent<_PickYourSpot>(91);
            builder.AddComponentParameter(92, "OnClose", EventCallback.Factory.Create(this, () => { _showPickYourSpot = false; }));
            builder.AddComponentParameter(93, "OnContinue", EventCallback.Factory.Create(this, ClickCheckout));
            builder.CloseComponent();
        }

        // ClickCheckout opens this modal when any prerequisite is unaccepted. Cancelling only
        // hides it, so the Accepted flags stay as the user set them.
        if (_showPrerequisite)
        {
            builder.OpenComponent<_Modal>(94);
            builder.AddComponentParameter(95, "Title", "Please accept Fabrikam's terms and conditions before proceeding");
            builder.AddComponentParameter(96, "Shown", (bool?)true);
            builder.AddComponentParameter(97, "Size", "small prerequisite");
            builder.AddComponentParameter(98, "OnCancel", EventCallback.Factory.Create(this, () => { _showPrerequisite = false; }));
            // BuildPrerequisites produces the modal body on each render, so ticking a box
            // re-renders the body and can reveal its Checkout button.
            builder.AddAttribute(99, "ChildContent", (RenderFragment)BuildPrerequisites);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Lists each prerequisite with a checkbox bound two-way to its Accepted flag, and adds a
    /// Checkout button once all of them are accepted.
    /// </summary>
    private void BuildPrerequisites(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(100, "<h4>Before continuing with your booking please <u>read carefully</u> the following statements.</h4>");
        if (_summary?.Prerequisites?.Count > 0)
        {
            foreach (var prerequisite in _summary.Prerequisites)
            {
                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "class", "grid-x grid-margin-x");
                builder.OpenElement(103, "div");
                builder.AddAttribute(104, "class", "cell small-10 text");
                // Cast to MarkupString, the text is inserted as raw HTML rather than encoded, so
                // any formatting it contains is rendered.
                builder.AddContent(105, (MarkupString)prerequisite.Text);
                builder.CloseElement();
                builder.AddMarkupContent(106, "\r\n                        ");
                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "cell small-2");
                builder.OpenComponent<InputCheckbox>(109);
                builder.AddComponentParameter(110, "Value", prerequisite.Accepted);
                // The tick is written straight into the summary object, which is what
                // ClickCheckout later inspects.
                builder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { prerequisite.Accepted = value; }));
                // InputCheckbox needs ValueExpression, alongside Value and ValueChanged, to
                // identify the property it binds to.
                builder.AddComponentParameter(112, "ValueExpression", (Expression<Func<bool>>)(() => prerequisite.Accepted));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Once every box is ticked, ClickCheckout's prerequisite check passes, so this button
            // continues to the actual checkout.
            if (_summary.Prerequisites.All(a => a.Accepted))
            {
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "grid-x grid-margin-x");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", "cell small-12 text-right");
                builder.OpenElement(117, "a");
                // Same guard as the main button: it is styled as disabled while _checkingOut is
                // set, and ClickCheckout itself ignores the click.
                builder.AddAttribute(118, "class", "button " + (_checkingOut ? "disabled" : ""));
                builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickCheckout));
                builder.AddMarkupContent(120, "<i class=\"fas fa-caret-right\"></i>");
                if (_checkingOut)
                {
                    builder.OpenElement(121, "span");
                    builder.AddContent(122, L["Checking Out..."]);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(123, "span");
                    builder.AddContent(124, L["Checkout"]);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// The first render shows the spinner; clearing _loading after the await lets the next render
    /// show the real content.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _summary = await CheckoutService.GetSummary();
        _loading = false;
    }

    /// <summary>
    /// Sends the new choice straight to the account service. The option's Allow flag is left as
    /// loaded, so the section's visibility condition is unchanged by this call.
    /// </summary>
    private async Task OnDataProtectionChanged(Common.DTOs.Account.DataProtectionOptionDTO dp, ChangeEventArgs e)
    {
        // A checkbox change arrives as a bool whose ToString is "True" or "False", so lowering it
        // and comparing with "true" gives the new state. A null value counts as false.
        var allow = e.Value?.ToString()?.ToLower() == "true";
        await AccountService.UpdateDataProtectionOption(dp.Id, allow);
    }

    /// <summary>
    /// Set when a checkout attempt meets an unaccepted prerequisite; the modal's OnCancel clears
    /// it.
    /// </summary>
    bool _showPrerequisite = false;
    private async Task ClickCheckout()
    {
        // Prerequisites are checked before the in-progress and empty-basket guards. Any on a null
        // list yields null, which skips this branch.
        if (_summary?.Prerequisites?.Any(x => !x.Accepted) == true)
        {
            _showPrerequisite = true;
            return;
        }
        // Blocks double submission and an empty basket. With a null Basket, null == 0 is false, so
        // checkout proceeds.
        if (_checkingOut || Basket?.TotalItems == 0) return;
        _checkingOut = true;
        // When the parent supplies OnClickCheckout, the checkout is delegated entirely; this
        // method then neither creates an order nor clears _checkingOut.
        if (OnClickCheckout.HasDelegate)
        {
            await OnClickCheckout.InvokeAsync();
            return;
        }

        // The service replies with a string: one of two error codes, or an order id.
        var checkout = await CheckoutService.CreateCheckout();

        // ERR1 and ERR2 each produce a warning toast. Any other reply that does not parse as a
        // Guid falls through every branch and only re-enables the button.
        if (checkout == "ERR1")
        {
            ToastService.ShowToast("We couldn't find any items in your basket. Please check and try again.", Common.Enumerations.ToastLevel.Warning, 2, false);
        }
        else if (checkout == "ERR2")
        {
            ToastService.ShowToast("We couldn't find your customer record, please make sure you are logged in.", Common.Enumerations.ToastLevel.Warning, 2, false);
        }
        else if (Guid.TryParse(checkout, out var orderId))
        {
            // A Guid reply is treated as the new order's id and passed on in the query string.
            // Only the success of the parse matters; the parsed value is unused.
            NavManager.NavigateTo("/checkout?orderId=" + checkout);
        }
        // Reached after either error toast or the navigation call, so the buttons become clickable
        // again.
        _checkingOut = false;
    }

    /// <summary>
    /// Marks the variant as Adding while the call runs, so repeat clicks on the same variant are
    /// ignored.
    /// </summary>
    public async Task OnClickAddToBasket(Common.DTOs.Product.ProductVariantDTO productVariant)
    {
        // Returns without action if an add is already running, no quantity was chosen, or the
        // variant has no VAT-inclusive price.
        if (productVariant.Adding || productVariant.QuantityRequired == 0 || !productVariant.UnitPriceIncVat.HasValue) return;
        // Null stock counts as 99 available. For example, QuantityRequired 5 with RemainingStock 3
        // is refused, 120 with no stock figure is refused, and 50 with no stock figure is allowed.
        if (productVariant.QuantityRequired > productVariant.RemainingStock.GetValueOrDefault(99)) return;
        productVariant.Adding = true;
        var addBasketResult = await BasketService.AddProductVariant(productVariant, "");

        if (addBasketResult.Result == Common.Enumerations.eAddBasketResult.Success)
        {
            ToastService.ShowToast(L["Product Added To Basket"], Common.Enumerations.ToastLevel.Success, 1, false);
        }
        else
        {
            // The result value is passed as a format argument to the localized message, so the
            // failure reason appears in the toast.
            ToastService.ShowToast(L["Error Adding To Basket", addBasketResult.Result], Common.Enumerations.ToastLevel.Error, 2, false);
        }
        // Reset after either outcome so the variant can be added again; if the service call
        // throws, this line is not reached.
        productVariant.Adding = false;
    }
}
