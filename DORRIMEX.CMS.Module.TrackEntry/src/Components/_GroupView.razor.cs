/*
 * Renders one track-entry group: a heading with an optional description and picture lightbox,
 * then, for each variant, its name, a low-stock warning, an advance/full price panel and an
 * add-to-basket button. Booking takes two calls to OnClickAddToBasket. The first call, with no
 * selected product, stores the variant and creates a fresh participant and EditContext, so
 * BuildRenderTree then shows a modal with the participant form. The second call comes from the
 * form's own button; it validates the form, attaches participant and vehicle details to the
 * variant and sends it to the basket service. The fields below carry this state between renders.
 */
namespace DORRIMEX.CMS.Module.TrackEntry.Components;
using System.Linq.Expressions;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.Common;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.TrackEntry;
using DORRIMEX.CMS.Common.Enumerations;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

public class _GroupView : ComponentBase
{
    [Parameter] public Common.Widgets.TrackEntry.EventInfo.GroupDTO Group { get; set; }
    [Parameter] public List<VehicleMakeDTO> VehicleMakes { get; set; }
    [Parameter] public bool IsTesting { get; set; }

    /// <summary>
    /// When this and _editContext are both set, the booking modal is rendered. It is cleared on
    /// cancel and at the end of a completed basket attempt.
    /// </summary>
    private ProductVariantDTO _selectedProduct;
    /// <summary>
    /// Holds the latest basket response, which is read only inside OnClickAddToBasket.
    /// </summary>
    private AddToBasketResponseDTO _addToBasketResponse;

    [Inject]
    private IStringLocalizer<_GroupView> L { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }
    [Inject]
    private IWebBasketService BasketService { get; set; }


    /// <summary>
    /// _participant is the model the modal form binds to, and _editContext wraps it. The validator
    /// reference is captured only once the modal form has rendered, so it is null before the first
    /// click.
    /// </summary>
    ParticipantDTO _participant;
    EditContext _editContext;
    FluentValidationValidator _fluentValidationValidator;

    /// <summary>
    /// Sequence numbers are fixed per source position and reused on every loop iteration, which is
    /// how the diffing matches frames. New frames need their own unused constants, placed in source
    /// order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "title");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "text");
        builder.OpenElement(4, "h2");
        builder.AddContent(5, Group.Name);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(Group.Description))
        {
            builder.OpenElement(6, "h5");
            // The description is wrapped as MarkupString, so any HTML it contains is emitted as
            // markup rather than encoded text.
            builder.AddContent(7, new MarkupString(Group.Description));
            builder.CloseElement();
        }
        builder.CloseElement();
        // A null Pictures list makes the lifted comparison false, so the lightbox is skipped for
        // both null and empty lists.
        if (Group.Pictures?.Count > 0)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "img");
            builder.OpenComponent<_LightBox>(10);
            builder.AddComponentParameter(11, "Pictures", Group.Pictures);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        foreach (var variant in Group.Variants)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "variant-name");
            builder.OpenElement(14, "h3");
            builder.AddContent(15, variant.Name);
            builder.CloseElement();
            if (!string.IsNullOrEmpty(variant.AdditionalInfo))
            {
                builder.OpenElement(16, "h4");
                builder.AddContent(17, variant.AdditionalInfo);
                builder.CloseElement();
            }
            // The warning shows only for stock that is positive and below the breakpoint. For
            // example, 3 left with a breakpoint of 5 shows it, while 0 (sold out) or a null stock
            // does not.
            if (variant.RemainingStock > 0 && variant.RemainingStock < variant.SkuShowBreakpoint)
            {
                // A SkuName of "ticket" becomes "ticket(s)", and an empty one adds nothing. Both
                // the count and this text are passed as format arguments to the localized string.
                string skuText = string.IsNullOrEmpty(variant.SkuName) ? "" : variant.SkuName + "(s)";
                builder.OpenElement(18, "p");
                builder.AddAttribute(19, "class", "sold-out");
                builder.AddContent(20, L["StockRemaningWarning", variant.RemainingStock, skuText].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Nullable equality: two equal prices, or two null prices, count as one price. That
            // adds the one-price class and hides the divider and full-price block.
            bool onePrice = variant.GatePriceIncVat == variant.UnitPriceIncVat;

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "price-container " + (onePrice ? "one-price" : ""));
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "container");
            builder.OpenElement(25, "div");
            // Only a stock of exactly 0 adds sold-out; a null stock does not.
            builder.AddAttribute(26, "class", "web-price " + (variant.RemainingStock == 0 ? "sold-out" : ""));
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", "label");
            builder.AddContent(29, L["Advance"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(30, " ");
            builder.OpenComponent<_VariantPrice>(31);
            builder.AddComponentParameter(32, "Variant", variant);
            builder.AddComponentParameter(33, "ShowQuantitySubTotal", false);
            builder.CloseComponent();
            builder.CloseElement();
            if (!onePrice)
            {
                builder.AddMarkupContent(34, "<div class=\"divider\"></div> ");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "gate-price");
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "label");
                builder.AddContent(39, L["FullPrice"].Value);
                builder.CloseElement();
                // With differing prices but no gate price, N/A is shown. Otherwise the gate price
                // is formatted with the variant's currency code and 2 decimals.
                if (variant.GatePriceIncVat is null)
                {
                    builder.AddMarkupContent(40, "<span>N/A</span>");
                }
                else
                {
                    builder.OpenElement(41, "span");
                    builder.AddContent(42, CurrencyFormatter.ToFormattedCurrencyString(variant.GatePriceIncVat.Value, variant.CurrencyCode, 2));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "button-container");
            builder.OpenComponent<_AddToBasketButton>(45);
            builder.AddComponentParameter(46, "Variant", variant);
            // The per-variant button and the modal's button share one handler. Because no product
            // is selected at this point, the click opens the form instead of adding to the basket.
            builder.AddComponentParameter(47, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
            builder.CloseComponent();
            builder.CloseElement();

            // The separator goes between variants only. Last() is re-evaluated on each iteration
            // and compared by reference with the current item.
            if (!ReferenceEquals(variant, Group.Variants.Last()))
                builder.AddMarkupContent(48, "<div class=\"line-seperator\"></div>");
        }

        // Both fields are set together by the first click, so checking both keeps the modal from
        // rendering with no form model.
        if (_selectedProduct is not null && _editContext is not null)
        {
            builder.OpenComponent<_Modal>(49);
            builder.AddComponentParameter(50, "Title", $"{L["BookingFor"]} {Group.Name} - {_selectedProduct.Name}");
            builder.AddComponentParameter(51, "Shown", (bool?)true);
            // Cancel clears only the selection. _participant and _editContext stay until the next
            // first click replaces them.
            builder.AddComponentParameter(52, "OnCancel", EventCallback.Factory.Create(this, () => { _selectedProduct = null; }));
            builder.AddComponentParameter(53, "ChildContent", (RenderFragment)(modalBuilder =>
            {
                modalBuilder.OpenComponent<EditForm>(54);
                modalBuilder.AddComponentParameter(55, "EditContext", _editContext);
                // The EditContext argument goes unused; the form content reads the component's own
                // _participant and _selectedProduct.
                modalBuilder.AddComponentParameter(56, "ChildContent", (RenderFragment<EditContext>)(context => RenderParticipantForm));
                modalBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds the validator, a notice, four labelled fields each followed by its validation
    /// message, and a second add-to-basket button. The gaps in sequence numbers (for example 73 to
    /// 79) reserve the six numbers AddTextInput uses and the two AddValidationMessage uses.
    /// </summary>
    private void RenderParticipantForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentValidationValidator>(57);
        // The captured instance is what OnClickAddToBasket calls Validate on during the second
        // click.
        builder.AddComponentReferenceCapture(58, value => _fluentValidationValidator = (FluentValidationValidator)value);
        builder.CloseComponent();
        builder.AddMarkupContent(59, " ");
        builder.OpenElement(60, "p");
        builder.AddContent(61, L["ProceedWarning"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(62, " ");

        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "grid-x grid-margin-x");

        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "cell small-12 medium-6");
        builder.OpenElement(67, "label");
        builder.AddAttribute(68, "for", "txtName");
        builder.AddContent(69, _participant.ParticipantTitle);
        builder.AddContent(70, " ");
        builder.AddContent(71, L["Firstname"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(72, " ");
        AddTextInput(builder, 73, "txtName", _participant.Firstname, value => _participant.Firstname = value, () => _participant.Firstname);
        builder.AddMarkupContent(79, " ");
        AddValidationMessage(builder, 80, () => _participant.Firstname);
        builder.CloseElement();
        builder.AddMarkupContent(82, " ");

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "cell small-12 medium-6");
        builder.OpenElement(85, "label");
        builder.AddAttribute(86, "for", "txtSurname");
        builder.AddContent(87, _participant.ParticipantTitle);
        builder.AddContent(88, " ");
        builder.AddContent(89, L["Surname"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(90, " ");
        AddTextInput(builder, 91, "txtSurname", _participant.Surname, value => _participant.Surname = value, () => _participant.Surname);
        builder.AddMarkupContent(97, " ");
        AddValidationMessage(builder, 98, () => _participant.Surname);
        builder.CloseElement();
        builder.AddMarkupContent(100, " ");

        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "cell small-12 medium-6");
        builder.OpenElement(103, "label");
        builder.AddAttribute(104, "for", "txtMake");
        builder.AddContent(105, _participant.VehicleTitle);
        builder.AddContent(106, " ");
        builder.AddContent(107, L["Make"].Value);
        builder.CloseElement();
        // In testing mode the make is typed as free text into MakeName and resolved to an id
        // later, in OnClickAddToBasket. Otherwise a select over VehicleMakes binds straight to
        // MakeId. The select starts at 114 because 108 to 113 belong to the text input.
        if (IsTesting)
        {
            AddTextInput(builder, 108, "txtMake", _participant.MakeName, value => _participant.MakeName = value, () => _participant.MakeName);
        }
        else
        {
            builder.OpenComponent<InputSelect<int>>(114);
            builder.AddComponentParameter(115, "id", "txtMake");
            builder.AddComponentParameter(116, "Value", _participant.MakeId);
            builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _participant.MakeId = value; }));
            builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<int>>)(() => _participant.MakeId));
            builder.AddComponentParameter(119, "ChildContent", (RenderFragment)(optionsBuilder =>
            {
                // Each option's value is the make id, so InputSelect<int> parses the choice back
                // into MakeId.
                foreach (var make in VehicleMakes)
                {
                    optionsBuilder.OpenElement(120, "option");
                    optionsBuilder.AddAttribute(121, "value", make.Id);
                    optionsBuilder.AddContent(122, make.Name);
                    optionsBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
        // The message is bound to MakeId in both modes. In testing mode MakeId is only filled in
        // by the handler, before validation runs.
        AddValidationMessage(builder, 123, () => _participant.MakeId);
        builder.CloseElement();
        builder.AddMarkupContent(125, " ");

        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "cell small-12 medium-6");
        builder.OpenElement(128, "label");
        builder.AddAttribute(129, "for", "txtModel");
        builder.AddContent(130, _participant.VehicleTitle);
        builder.AddContent(131, " ");
        builder.AddContent(132, L["Model"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(133, " ");
        AddTextInput(builder, 134, "txtModel", _participant.Model, value => _participant.Model = value, () => _participant.Model);
        builder.AddMarkupContent(140, " ");
        AddValidationMessage(builder, 141, () => _participant.Model);
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(143, " ");

        // Passing _selectedProduct sends the same variant back in, and since a product is now
        // selected the handler goes on to the booking step.
        builder.OpenComponent<_AddToBasketButton>(144);
        builder.AddComponentParameter(145, "Variant", _selectedProduct);
        builder.AddComponentParameter(146, "OnClickAddToBasket", EventCallback.Factory.Create<ProductVariantDTO>(this, OnClickAddToBasket));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence+5. ValueExpression identifies the field so the EditContext
    /// can track its edits and attach validation messages to it.
    /// </summary>
    private void AddTextInput(RenderTreeBuilder builder, int sequence, string id, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<InputText>(sequence);
        builder.AddComponentParameter(sequence + 1, "id", id);
        builder.AddComponentParameter(sequence + 2, "type", "text");
        builder.AddComponentParameter(sequence + 3, "Value", value);
        builder.AddComponentParameter(sequence + 4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(sequence + 5, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence and sequence+1. The expression must point at the same field as the input's
    /// ValueExpression for its messages to appear.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenComponent<ValidationMessage<TValue>>(sequence);
        builder.AddComponentParameter(sequence + 1, "For", field);
        builder.CloseComponent();
    }

    public async Task OnClickAddToBasket(ProductVariantDTO productVariant)
    {
        // First click: the labels depend on Group.IsCar. A new EditContext around the new
        // participant means validation state from an earlier booking is not carried over.
        // Returning here skips validation entirely.
        if (_selectedProduct is null)
        {
            _participant = new ParticipantDTO()
            {
                ParticipantTitle = Group.IsCar ? L["Driver"] : L["Rider"],
                VehicleTitle = Group.IsCar ? L["Car"] : L["Bike"],
            };

            _selectedProduct = productVariant;

            _editContext = new(_participant);
            return;
        }

        // vehicleModel starts as the typed model and is only changed when a typed make has no
        // match.
        string vehicleName = "";
        string vehicleModel = _participant.Model;

        // The typed name is lower-cased and trimmed, while stored names are only lower-cased. So "
        // alpha " matches a make named "Alpha" and takes its id. Unmatched text keeps the typed
        // name and prefixes the model, so "Zeta" with model "X1" stores "Zeta|X1".
        if (IsTesting && !string.IsNullOrEmpty(_participant.MakeName))
        {
            var vm = VehicleMakes.FirstOrDefault(a => a.Name.ToLower() == _participant.MakeName.ToLower().Trim());

            if (vm is not null)
            {
                _participant.MakeId = vm.Id;
                vehicleName = vm.Name;
            }
            else
            {
                //set as other and override someitngs
                _participant.MakeId = 217;
                vehicleName = _participant.MakeName;
                vehicleModel = vehicleName + "|" + _participant.Model;
            }
        }

        // The return value here is ignored. The EditContext result decides whether to continue,
        // and an invalid form returns with the modal still open and its messages shown.
        _fluentValidationValidator.Validate();
        if (!_editContext.Validate())
            return;

        // Each booking is for exactly one entry.
        productVariant.QuantityRequired = 1;

        // Adding blocks repeat submits while a request is in flight, and a variant with no unit
        // price is never added. Either case returns with the modal still open.
        if (productVariant.Adding || productVariant.UnitPriceIncVat is null)
            return;

        // A null stock is treated as 99, so a quantity of 1 passes. A stock of 0 stops the
        // booking.
        if (productVariant.QuantityRequired > productVariant.RemainingStock.GetValueOrDefault(99))
            return;

        productVariant.Adding = true;

        // Outside testing mode the make name comes from the selected id. It is null when no make
        // has that id.
        if (!IsTesting)
            vehicleName = VehicleMakes.FirstOrDefault(a => a.Id == _participant.MakeId) ?. Name;
        

        // Display entries carry the group, the participant's full name and "make model". Separate
        // entries carry the first name, surname, make id and vehicleModel, followed by entries
        // holding only a label or only a type. The display entry uses the plain model, while the
        // separate model entry may carry the "name|" prefix.
        productVariant.AdditionalInfoEx = [
            new(){ Name = L["Group"], Value = Group.Name, Type = eAdditionalInfoType.Meter },
            new(){ Name = Group.IsCar ? L["Driver"] : L["Rider"], Value = _participant.Firstname + " " + _participant.Surname, Type = eAdditionalInfoType.DateTime },
            new(){ Name = Group.IsCar ? L["Car"] : L["Bike"] , Value = vehicleName + " " + _participant.Model, Type = eAdditionalInfoType.DeliveryDate },
            new(){ Name = $"{L["Firstname"]}", Value = _participant.Firstname, Type = eAdditionalInfoType.SelectableText1 },
            new(){ Name = $"{L["Surname"]}", Value = _participant.Surname, Type = eAdditionalInfoType.SelectableText2 },
            new(){ Name = Group.IsCar ? L["Car"] : L["Bike"]  , Value = _participant.MakeId.ToString(), Type = eAdditionalInfoType.SelectableText3 },
             new(){ Name = Group.IsCar ? L["Car"] : L["Bike"] , Value = vehicleModel, Type = eAdditionalInfoType.SelectableText4 },
            new(){ Value = (Group.IsCar ? L["Car"] : L["Bike"]) , Type = eAdditionalInfoType.AltTableValue },
            new(){ Value = Group.IsCar ? L["Driver"] : L["Rider"] , Type = eAdditionalInfoType.ServicingPlanned },
            new(){ Type = eAdditionalInfoType.Template }
        ];

        // The group id is sent together with the variant, which now carries the quantity and
        // details set above.
        _addToBasketResponse = await BasketService.AddTrackEntry(Group.Id, productVariant);

        // A null response and a non-success result are both reported. With a null response the
        // result passed to the message is null.
        if (_addToBasketResponse is null || _addToBasketResponse.Result != eAddBasketResult.Success)
        {
            ToastService.ShowToast(L["Error Adding To Basket", _addToBasketResponse?.Result], ToastLevel.Error, 2, false);
        }
        else if (_addToBasketResponse.OptionalExtras.Count == 0)
        {
            BasketService.NotifySideMenuOpen(true);
        }
        else if (_addToBasketResponse.OptionalExtras.Count > 0)
        {
            BasketService.NotifyBasketShowOptionalExtra(new BasketItemDTO() { Id = _addToBasketResponse.BasketItemId, OptionalExtras = _addToBasketResponse.OptionalExtras });
        }

        // Runs after any basket attempt, failed or not. It closes the modal, gives the next
        // booking a blank participant and clears Adding so the variant can be submitted again.
        _participant = new ParticipantDTO();
        _selectedProduct = null;
        productVariant.Adding = false;
    }
}
