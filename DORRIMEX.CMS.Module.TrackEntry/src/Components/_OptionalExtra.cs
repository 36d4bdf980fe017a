/*
 * Shows a modal listing the optional extras of a parent basket item and adds a chosen extra to the
 * basket as a child of that item. Extras whose info marks them as a shared garage, an additional
 * driver or live timing need two steps: the first click into OnClickAddToBasket only stores the
 * variant in a field. BuildRenderTree then renders a second modal with input fields, and that
 * modal's button calls OnClickAddToBasket again with the same variant, which now goes on to
 * validation and the basket call. Other extras go to the basket on their first click. The stored
 * variants and input strings are shared between the handler and rendering, and are cleared once
 * the basket call returns.
 */
using System.Globalization;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Components;

/// <summary>
/// ParentBasketItem must be set before first render, because OnParametersSet, the click handler and
/// rendering all read it without a null check.
/// </summary>
public class _OptionalExtra : ComponentBase
{

    /// <summary>
    /// Supplies the extras that are listed, the participant label used in prompts, and the Id that
    /// links each added extra to this item.
    /// </summary>
    [Parameter]
    public BasketItemDTO ParentBasketItem { get; set; }


    /// <summary>
    /// Invoked by both the main modal's cancel and the Done link; the component never hides itself,
    /// so the parent must react to this callback.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// Only chooses the main modal's title.
    /// </summary>
    [Parameter]
    public bool AddedToBasket { get; set; } = true;


    protected override void OnParametersSet()
    {
        // Reads the participant label from the parent item's info each time parameters are set; if
        // no entry of that type exists the label becomes null.
        _partipiantLabel = ParentBasketItem.AdditionalInfoEx.FirstOrDefault(a => a.Type == eAdditionalInfoType.TrackEntryParticipantLabel)?.Value;
    }


    /// <summary>
    /// Each of the three variant fields doubles as an open flag: when non-null, rendering adds its
    /// secondary modal and the click handler treats the next click for that variant as the
    /// confirming one.
    /// </summary>
    private ProductVariantDTO _shareAGarage;
    private string _shareAGarageDetails = "";
    private ProductVariantDTO _additionalDriver;
    private string _addtionalDriverFirstname = "";
    private string _addtionalDriverSurname = "";
    private string _partipiantLabel = "";
    //Live Timing...
    ProductVariantDTO? _liveTiming;
    /// <summary>
    /// Car number and transponder stay strings even though the car number input is numeric, so the
    /// empty checks in the click handler work on them directly.
    /// </summary>
    private string _carNumber = "";
    private string _transponder = "";


    /// <summary>
    /// Runs in three phases: select a variant that needs extra input, validate the collected input,
    /// then build a child variant and send it to the basket service.
    /// </summary>
    public async Task OnClickAddToBasket(ProductVariantDTO productVariant)
    {
        // A first click stores the variant and returns so the matching input modal opens; the
        // second click from that modal passes the same instance, fails the inequality and falls
        // through to validation.
        if(productVariant.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.EventEntryShareGarage) && _shareAGarage != productVariant)
        {
            _shareAGarage = productVariant;
            return;
        }
        else if (productVariant.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.EventEntryDriver) && _additionalDriver != productVariant)
        {
            _additionalDriver = productVariant;
            return;
        }
        else if (productVariant.AdditionalInfoEx.Any(a => a.Type == eAdditionalInfoType.LiveTimingOrderTimingInfo) && _liveTiming != productVariant)
        {
            _liveTiming = productVariant;
            return;
        }

        // Validation keys off which fields are set, not off the clicked variant, and stops at the
        // first missing value with a warning toast.
        if(_shareAGarage is not null && string.IsNullOrEmpty(_shareAGarageDetails))
        {
            ToastService.ShowToast(L["ShareGarageWith"], ToastLevel.Warning);
            return;
        }
        else if (_additionalDriver is not null && string.IsNullOrEmpty(_addtionalDriverFirstname))
        {
            ToastService.ShowToast(L["FirstnameValidation"], ToastLevel.Warning);
            return;
        }
        else if (_additionalDriver is not null && string.IsNullOrEmpty(_addtionalDriverSurname))
        {
            ToastService.ShowToast(L["SurnameValidation"], ToastLevel.Warning);
            return;
        }
        else if (_liveTiming is not null && string.IsNullOrEmpty(_carNumber))
        {
            ToastService.ShowToast(L["CarNumberValidation"], ToastLevel.Warning);
            return;
        }
        else if (_liveTiming is not null && string.IsNullOrEmpty(_transponder))
        {
            ToastService.ShowToast(L["TransponderValidation"], ToastLevel.Warning);
            return;
        }

        // Skips a variant already being added or one without a price, so a repeated click during
        // the await is ignored.
        if (productVariant.Adding || !productVariant.UnitPriceIncVat.HasValue) return;

        // Quantity is forced to one before the stock check; a null RemainingStock is compared
        // against 99, so it passes, while RemainingStock 0 gives 1 > 0 and returns silently with
        // no toast.
        productVariant.QuantityRequired = 1;

        //Check Stock
        if (productVariant.QuantityRequired > (productVariant.RemainingStock ?? 99)) return;

        // Set only after every early return, so a rejected click never leaves the variant stuck in
        // the adding state.
        productVariant.Adding = true;

        // Builds a fresh variant with only the item, quantity and price copied and a new info
        // list, linked to the parent through ParentBasketItemId.
        var newProductVariant = new ProductVariantDTO()
        {
            ItemId = productVariant.ItemId,
            QuantityRequired = productVariant.QuantityRequired,
            UnitPriceIncVat = productVariant.UnitPriceIncVat,
            ParentBasketItemId = ParentBasketItem.Id,
            AdditionalInfoEx = new List<AdditionalInfoDTO>()
        };

        // Only one branch applies, checked in the order garage, driver, live timing; the collected
        // input replaces the variant's own info entries, which are copied only for plain extras.
        if (_shareAGarage is not null)
        {
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = "Share With", Value = _shareAGarageDetails, Type = eAdditionalInfoType.EventEntryParticipant });
        }
        else if (_additionalDriver is not null)
        {
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = L["Firstname"], Value = _addtionalDriverFirstname, Type = eAdditionalInfoType.EventEntryDriverFirstname });
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = L["Surname"], Value = _addtionalDriverSurname, Type = eAdditionalInfoType.EventEntryDriverSurname });
            // Adds a combined entry named with the participant label; for example "Ann" and "Lee"
            // give the value "Ann Lee".
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = _partipiantLabel, Value = $"{_addtionalDriverFirstname} {_addtionalDriverSurname}", Type = eAdditionalInfoType.EntryName });
        }
        else if (_liveTiming is not null)
        {
            // A type-only entry carries the live timing marker onto the new variant, since the
            // original info list is not copied in this branch.
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Type = eAdditionalInfoType.LiveTimingOrderTimingInfo });
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = L["Car Number"], Value = _carNumber, Type = eAdditionalInfoType.LiveTimingOrderCarNumber });
            newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Name = L["Transponder"], Value = _transponder, Type = eAdditionalInfoType.LiveTimingOrderTransponderNumber });
        }
        else
        {
            newProductVariant.AdditionalInfoEx.AddRange(productVariant.AdditionalInfoEx);
        }

        // Every added extra gets a type-only ParentSiteUrl entry, whatever branch ran above.
        newProductVariant.AdditionalInfoEx.Add(new AdditionalInfoDTO() { Type = eAdditionalInfoType.ParentSiteUrl });

        var res = await BasketService.AddProductVariant(newProductVariant, "");
        // Only a Success result shows the success toast; any other result is passed to the
        // localizer as a format argument for the error text.
        if (res.Result == eAddBasketResult.Success)
        {
            ToastService.ShowToast(L["Product Added To Basket"], ToastLevel.Success, 1);
        }
        else
        {
            ToastService.ShowToast(L["Error Adding To Basket", res.Result], ToastLevel.Error);
        }

        // Clears all selections and inputs after success or failure alike, which closes whichever
        // secondary modal was open on the next render.
        _shareAGarage = null;
        _shareAGarageDetails = "";
        _additionalDriver = null;
        _addtionalDriverFirstname = "";
        _addtionalDriverSurname = "";
        _liveTiming = null;
        _carNumber = "";
        _transponder = "";

        // Re-enables the variant for further clicks once the basket call has completed.
        productVariant.Adding = false;
    }

    /// <summary>
    /// Emits the main modal first, then up to three sibling input modals, one for each selected
    /// variant field that is non-null.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<_Modal>(0);
        // The main modal is always shown; only its title depends on AddedToBasket.
        builder.AddComponentParameter(1, "Title", AddedToBasket ? (string)L["Product Added To Basket"] : (string)L["Optional Extras"]);
        builder.AddComponentParameter(2, "Shown", (bool?)true);
        builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, OnClose));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            // The null-conditional comparison is false when OptionalExtras is null, so a null list
            // falls to the no-extras message like an empty one.
            if (ParentBasketItem.OptionalExtras?.Count > 0)
            {
                content.OpenElement(5, "p");
                content.AddContent(6, (string)L["Add Message"]);
                content.CloseElement();
                content.OpenElement(8, "div");
                // The class carries the extra count, for example three extras give
                // "track-entry-optional-extras amount-3".
                content.AddAttribute(9, "class", "track-entry-optional-extras amount-" + ParentBasketItem.OptionalExtras.Count);
                // Each extra renders a name, price, optional pictures, info markup, an empty
                // quantity placeholder and an add button; sequence numbers repeat each iteration
                // without keys.
                foreach (var extra in ParentBasketItem.OptionalExtras)
                {
                    content.OpenElement(10, "h5");
                    content.AddAttribute(11, "class", "name");
                    content.AddContent(12, extra.Name);
                    content.CloseElement();

                    content.OpenElement(14, "p");
                    content.AddAttribute(15, "class", "price");
                    content.OpenComponent<_VariantPrice>(16);
                    content.AddComponentParameter(17, "Variant", extra);
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "class", "imgs");
                    if (extra.Pictures?.Count > 0)
                    {
                        content.OpenComponent<_LightBox>(21);
                        content.AddComponentParameter(22, "Pictures", extra.Pictures);
                        content.CloseComponent();
                    }
                    content.CloseElement();

                    content.OpenElement(24, "div");
                    content.AddAttribute(25, "class", "info");
                    // AdditionalInfo is inserted as raw HTML through MarkupString, so its markup
                    // renders rather than being encoded.
                    content.AddContent(26, (MarkupString)extra.AdditionalInfo);
                    content.CloseElement();

                    content.AddMarkupContent(27, "<div class=\"qty-select\"></div>");

                    content.OpenElement(28, "div");
                    content.AddAttribute(29, "class", "button-container");
                    content.OpenComponent<_AddToBasketButton>(30);
                    content.AddComponentParameter(31, "Variant", extra);
                    // Every list button routes to the same handler, which decides from the
                    // variant's info whether to open an input modal or add at once.
                    content.AddComponentParameter(32, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                    content.CloseComponent();
                    content.CloseElement();
                }
                content.CloseElement();
            }
            else
            {
                content.AddMarkupContent(33, "<p>We don't have any optional extras avaiable at the moment.</p>");
            }

            // The Done link calls OnClose, as cancelling the main modal does.
            content.OpenElement(34, "a");
            content.AddAttribute(35, "class", "button success expanded");
            content.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
            content.OpenElement(37, "span");
            content.AddContent(38, (string)L["Done"]);
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        // Shown while a shared garage variant is selected; cancelling clears the field, which
        // removes this modal on the next render.
        if (_shareAGarage is not null)
        {
            builder.OpenComponent<_Modal>(39);
            builder.AddComponentParameter(40, "Title", (string)L["Share a garage"]);
            builder.AddComponentParameter(41, "Shown", (bool?)true);
            builder.AddComponentParameter(42, "OnCancel", EventCallback.Factory.Create(this, () => { _shareAGarage = null; }));
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(44, "p");
                // The participant label is lowered and passed as a format argument, with the
                // null-conditional guarding a missing label.
                content.AddContent(45, (string)L["ShareWithMessage", _partipiantLabel?.ToLower()]);
                content.CloseElement();

                content.OpenElement(47, "textarea");
                content.AddAttribute(48, "rows", "5");
                content.AddAttribute(49, "value", BindConverter.FormatValue(_shareAGarageDetails));
                // The binder updates the details on the change event, so the text is stored when
                // the field loses focus rather than on each keystroke.
                content.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => _shareAGarageDetails = value, _shareAGarageDetails));
                // Marks value as the attribute the change event updates, so the renderer keeps the
                // browser's edited text in step with the field.
                content.SetUpdatesAttributeName("value");
                content.CloseElement();

                content.OpenComponent<_AddToBasketButton>(52);
                // Passes the stored variant back, so this button's click reaches the validation
                // phase of the handler.
                content.AddComponentParameter(53, "Variant", _shareAGarage);
                content.AddComponentParameter(54, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Shown while an additional driver variant is selected; both name fields must be filled
        // before the handler adds it.
        if (_additionalDriver is not null)
        {
            builder.OpenComponent<_Modal>(55);
            builder.AddComponentParameter(56, "Title", "Additional Details needed...");
            builder.AddComponentParameter(57, "Shown", (bool?)true);
            builder.AddComponentParameter(58, "OnCancel", EventCallback.Factory.Create(this, () => { _additionalDriver = null; }));
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(60, "p");
                // The prompt ends with the participant label from OnParametersSet, which may be
                // null.
                content.AddContent(61, "Please enter the name of this additional ");
                content.AddContent(62, _partipiantLabel);
                content.CloseElement();

                content.OpenElement(64, "div");
                content.AddAttribute(65, "class", "grid-x grid-margin-x");

                content.OpenElement(66, "div");
                content.AddAttribute(67, "class", "cell small-12 medium-6");
                content.OpenElement(68, "label");
                content.AddContent(69, (string)L["Firstname"]);
                content.CloseElement();
                content.OpenElement(71, "input");
                content.AddAttribute(72, "type", "text");
                content.AddAttribute(73, "value", BindConverter.FormatValue(_addtionalDriverFirstname));
                // Same change-event binding as the garage details; the surname input below follows
                // the same pattern.
                content.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this, value => _addtionalDriverFirstname = value, _addtionalDriverFirstname));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();

                content.OpenElement(76, "div");
                content.AddAttribute(77, "class", "cell small-12 medium-6");
                content.OpenElement(78, "label");
                content.AddContent(79, (string)L["Surname"]);
                content.CloseElement();
                content.OpenElement(81, "input");
                content.AddAttribute(82, "type", "text");
                content.AddAttribute(83, "value", BindConverter.FormatValue(_addtionalDriverSurname));
                content.AddAttribute(84, "onchange", EventCallback.Factory.CreateBinder(this, value => _addtionalDriverSurname = value, _addtionalDriverSurname));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();

                content.CloseElement();

                content.OpenComponent<_AddToBasketButton>(86);
                content.AddComponentParameter(87, "Variant", _additionalDriver);
                content.AddComponentParameter(88, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Shown while a live timing variant is selected; car number and transponder are both
        // required by the handler.
        if (_liveTiming is not null)
        {
            builder.OpenComponent<_Modal>(89);
            builder.AddComponentParameter(90, "Title", "Timing Details needed...");
            builder.AddComponentParameter(91, "Shown", (bool?)true);
            builder.AddComponentParameter(92, "OnCancel", EventCallback.Factory.Create(this, () => { _liveTiming = null; }));
            builder.AddAttribute(93, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(94, "div");
                content.AddAttribute(95, "class", "grid-x grid-margin-x");

                content.OpenElement(96, "div");
                content.AddAttribute(97, "class", "cell small-12 medium-6");
                content.OpenElement(98, "label");
                content.AddContent(99, (string)L["Car Number"]);
                content.CloseElement();
                content.OpenElement(101, "input");
                content.AddAttribute(102, "type", "number");
                // The numeric input is bound to a string with the invariant culture, so the value
                // is formatted and parsed without local number formatting.
                content.AddAttribute(103, "value", BindConverter.FormatValue(_carNumber, CultureInfo.InvariantCulture));
                content.AddAttribute(104, "onchange", EventCallback.Factory.CreateBinder(this, value => _carNumber = value, _carNumber, CultureInfo.InvariantCulture));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();

                content.OpenElement(106, "div");
                content.AddAttribute(107, "class", "cell small-12 medium-6");
                content.OpenElement(108, "label");
                content.AddContent(109, (string)L["Transponder"]);
                content.CloseElement();
                content.OpenElement(111, "input");
                content.AddAttribute(112, "type", "text");
                content.AddAttribute(113, "value", BindConverter.FormatValue(_transponder));
                content.AddAttribute(114, "onchange", EventCallback.Factory.CreateBinder(this, value => _transponder = value, _transponder));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();

                content.CloseElement();

                content.OpenComponent<_AddToBasketButton>(116);
                // Passes the stored live timing variant back so the handler goes past its
                // selection phase.
                content.AddComponentParameter(117, "Variant", _liveTiming);
                content.AddComponentParameter(118, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The localizer, toast service and basket service are supplied by dependency injection and
    /// used by both the handler and rendering.
    /// </summary>
    [Inject]
    IStringLocalizer<_OptionalExtra> L { get; set; }
    [Inject]
    IToastService ToastService { get; set; }
    [Inject]
    IWebBasketService BasketService { get; set; }

}
